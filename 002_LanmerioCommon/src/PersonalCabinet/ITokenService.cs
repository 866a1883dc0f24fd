/*
 * Obtains tokens by level: Token10 and Token20 take no credentials, while Token80 takes email with
 * password or phone with pin. BindPhoneToEmail passes a phone-based token80 with email credentials
 * and yields a new TokenModel. SavedToken80, SaveToken and ClearTokens handle the kept token.
 */
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.PersonalCabinet;

public interface ITokenService
{
    Task<Result<TokenModel, DomainError>> Token10();

    Task<Result<TokenModel, DomainError>> Token20();

    Task<Result<TokenModel, DomainError>> Token80ByEmail(string email,
                                                         string password);

    Task<Result<TokenModel, DomainError>> Token80ByPhone(string phone,
                                                         string pin);

    Task<Result<TokenModel, DomainError>> BindPhoneToEmail(string phoneToken80,
                                                           string email,
                                                           string password);

    Task<Result<TokenModel, DomainError>> SavedToken80();

    Task SaveToken(TokenModel tokenModel);

    Task ClearTokens();
}
