/*
 * Lists profile genders with Russian Description text; Other aliases Unknown's value, zero.
 */
using System.ComponentModel;

namespace Lanmerio.Common.PersonalCabinet.DomainModels;

public enum Gender
{
    [Description("Не указан")]
    Unknown,
    [Description("Мужской")]                              
    Male,
    [Description("Женский")]                              
    Female,
    Other = Unknown,
}
