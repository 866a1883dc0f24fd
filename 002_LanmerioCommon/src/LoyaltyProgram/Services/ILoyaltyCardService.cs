/*
 * Declares the loyalty card operations: reading the card, blocking it, blocking and reissuing it
 * from a card number and secret code, and enrolling a virtual or a plastic card. Every call
 * returns a Result whose failure side is a DomainError. The block calls use Unit as their success
 * value, so success carries no data.
 */
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.LoyaltyProgram.Dtos;
using Lanmerio.Common.LoyaltyProgram.Dtos.Balance;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.LoyaltyProgram.Services.Infrastructure;
using CSharpFunctionalExtensions;
using System.Reactive;
using Lanmerio.Common.LoyaltyProgram.Enums;

namespace Lanmerio.Common.LoyaltyProgram.Services;

public interface ILoyaltyCardService
{
    /// <summary>
    /// The CancellationToken comes before the timeout here, not last, so positional callers must
    /// pass the token first.
    /// </summary>
    Task<Result<LoyaltyCardEntity, DomainError>> GetLoyaltyCode(CancellationToken token,
        int timeout);

    Task<Result<Unit, DomainError>> BlockCardAsync();

    Task<Result<Unit, DomainError>> BlockAndReissueCardAsync(string cardNumber, string cardCvvNamber);

    Task<Result<LoyaltyEnrollmentModel, DomainError>> EnrollVirtualCard();

    Task<Result<LoyaltyEnrollmentModel, DomainError>> EnrollPlasticCard(LoyaltyCardEntity card);
}
