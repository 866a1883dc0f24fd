/*
 * Immutable phone login credentials holding the phone, the PIN and PhoneToken80.
 */
namespace Lanmerio.Common.PersonalCabinet.DomainModels;

public class UserPhoneCredentionals
{
    public string Phone { get; }

    public string Pin { get; }

    public string PhoneToken80 { get; }

    /// <summary>
    /// When phoneToken80 is omitted it defaults to null.
    /// </summary>
    public UserPhoneCredentionals(string phone, string pin, string phoneToken80 = default(string))
    {
        Phone = phone;
        Pin = pin;
        PhoneToken80 = phoneToken80;
    }
}
