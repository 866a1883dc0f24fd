/*
 * Immutable email login credentials: address, password and EmailToken80, all set in the
 * constructor.
 */
namespace Lanmerio.Common.PersonalCabinet.DomainModels;

public class UserEmailCredentionals
{
    public string Email { get; }

    public string Pass { get; }

    public string EmailToken80 { get; }

    public UserEmailCredentionals(string email, string pass, string emailToken80)
    {
        Email = email;
        Pass = pass;
        EmailToken80 = emailToken80;
    }
}
