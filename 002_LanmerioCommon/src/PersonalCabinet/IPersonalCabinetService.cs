/*
 * Account operations of the personal cabinet: phone check and verification, profile read, update
 * and creation, credential check, logout and password handling. Each call is asynchronous and
 * yields a Result that holds either the payload or a DomainError; calls with nothing to return
 * carry Unit. Most calls need a token80 string, while CheckPhone takes token20 and CheckAccount a
 * plain token, so the caller must first get the matching token from the token service.
 */
#nullable enable
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using System.Reactive;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.PersonalCabinet;

public interface IPersonalCabinetService
{
    Task<Result<int, DomainError>> CheckPhone(string token20,
                                              string phone,
                                              string deviceid,
                                              bool   needHash);

    /// <summary>
    /// Reads the profile of the user whose token80 is given.
    /// </summary>
    Task<Result<ProfileModel, DomainError>> GetProfile(string token80);

    Task<Result<SubscriptionsListModel, DomainError>> GetSubscriptionTypes(string token80);

    Task<Result<ProfileModel, DomainError>> UpdateProfile(ProfileModel profileModel,
                                                          string       token80);

    /// <summary>
    /// Unlike UpdateProfile, this returns the profile together with a token model.
    /// </summary>
    Task<Result<ProfileWithTokenModel, DomainError>> CreateNewAccount(ProfileModel profileModel,
                                                                      string       token80);

    Task<Result<Unit, DomainError>> CheckAccount(string token,
                                                 string email,
                                                 string password);

    Task<Result<Unit, DomainError>> BeginVerifyPhone(string token80,
                                                     string phone,
                                                     bool   needHash);

    /// <summary>
    /// Takes the same token80 and phone as BeginVerifyPhone, plus a pin.
    /// </summary>
    Task<Result<Unit, DomainError>> VerifyPhone(string token80,
                                                string phone,
                                                string pin);

    /// <summary>
    /// osType, mobileType and resolution default to empty strings, so callers may omit device
    /// details.
    /// </summary>
    Task<Result<Unit, DomainError>> Logout(string token80,
                                           bool   forAll,
                                           string osType     = "",
                                           string mobileType = "",
                                           string resolution = "");

    /// <summary>
    /// A failed Result is distinct from a successful false.
    /// </summary>
    Task<Result<bool, DomainError>> PasswordExists(string token80);

    /// <summary>
    /// Needs no token, only the email.
    /// </summary>
    Task<Result<Unit, DomainError>> RecoverPassword(string email);

    Task<Result<Unit, DomainError>> ChangePassword(string token80,
                                                   string oldPassword,
                                                   string newPassword);
}
