/*
 * Phone states: New, Registered, or MailRequired, numbered 0 to 2.
 */
namespace Lanmerio.Common.PersonalCabinet.DomainModels;

public enum PhoneStatus
{
    New,
    Registered,
    MailRequired
}
