/*
 * Profile model extended with the session token string.
 */
namespace Lanmerio.Common.PersonalCabinet.DomainModels;

public class ProfileWithTokenModel : ProfileModel
{
    public string Token { get; set; }
}
