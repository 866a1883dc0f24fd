/*
 * Selects whether the user enters by phone or by email.
 */
namespace Lanmerio.Common.PersonalCabinet.Authorization;

public enum EnterBy
{
    Phone,
    Email,
}
