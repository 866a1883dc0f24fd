/*
 * None has no EnumMember value; Kg and Pcs serialize as Cyrillic unit abbreviations.
 */
using System.Runtime.Serialization;

namespace Lanmerio.Common.Ecom.ProducModels;

public enum LimitType
{
    None = 0,          
    [EnumMember(Value = "кг")]
    Kg = 1,        
    [EnumMember(Value = "шт")]      
    Pcs = 2,          
}
