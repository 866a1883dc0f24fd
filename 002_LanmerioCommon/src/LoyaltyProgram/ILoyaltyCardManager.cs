/*
 * Contract for the loyalty card: fetching it with a cancellation token, an optional forced refresh
 * and a timeout that defaults to 15; blocking it, or blocking and reissuing it with an optional
 * number and CVC; checking whether a silent rollout is needed; reading its state; and enrolling a
 * virtual card or a given plastic one. It also exposes two code commands, one of them carrying a
 * string.
 */
using System.Threading;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Models;
using Unit = System.Reactive.Unit;

namespace Lanmerio.Common.LoyaltyProgram;

public interface ILoyaltyCardManager
{
    UICommand<string> CodeUpdatedCommand { get; }

    UICommand UpdateCodeCommand { get; }

    Task<Result<LoyaltyCardEntity, DomainError>> GetLoyaltyCard(CancellationToken token, bool forceUpdate = false, int timeout = 15);

    Task<Result<Unit, DomainError>> BlockCardAsync();

    Task<Result<Unit, DomainError>> BlockAndReissueCardAsync(string? cardNumber = default, string? cardCvc = default);

    Task<bool> IsCardSilentRolloutNeeded();

    Task<LoyaltyCardState> GetCardState();

    Task<Result<LoyaltyEnrollmentModel, DomainError>> EnrollVirtualCard();

    Task<Result<LoyaltyEnrollmentModel, DomainError>> EnrollPlasticCard(LoyaltyCardEntity card);
}
