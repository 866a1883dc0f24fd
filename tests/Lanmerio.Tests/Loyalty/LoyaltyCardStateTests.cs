/*
 * Tests LoyaltyCardManager against recording stubs for the card service and the loyalty manager. A
 * SignedInUser holds the card, which the manager updates in place. One test walks through
 * blocking, a reissue refused because it reuses the current number, and an accepted reissue. The
 * other maps loyalty id and card status to the state the screens use, and checks whether the
 * loyalty manager is asked.
 */
using System.Reactive;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.LoyaltyProgram;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Errors;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.LoyaltyProgram.Services;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Tests.Profile;
using Xunit;

namespace Lanmerio.Tests.Loyalty;

/// <summary>
/// The card kept in the user context follows what the card service accepted: blocking keeps the
/// card's data under the Blocked status, a reissue makes it active again with its secrets and
/// balances cleared, and the card state the screens use is read from the status.
/// </summary>
public class LoyaltyCardStateTests
{
    /// <summary>
    /// Shared successful answer used by both the block stub and the reissue stub.
    /// </summary>
    private static readonly Result<Unit, DomainError> Done = Result.Success<Unit, DomainError>(Unit.Default);

    // The manager refreshes the card's code every 15 minutes for as long as the test process runs; that refresh gets nothing.
    private static readonly (string, System.Func<object[], object>) NoCodeRefresh =
        ("GetLoyaltyCode", _ => Result.Failure<LoyaltyCardEntity, DomainError>(new CancellationError()));

    [Fact]
    public async Task Blocking_keeps_the_card_data_and_a_reissue_activates_it_but_the_same_old_number_is_refused_before_any_request()
    {
        // The card starts active with its secrets and balances all filled, so the later asserts
        // can tell what blocking keeps and what a reissue clears.
        var user = new SignedInUser
        {
            LoyaltyCard = new LoyaltyCardEntity
            {
                CardNumber = "2010123412341234", CardStatus = LoyaltyCardStatus.Active, Cvc = "123",
                QrCode = "qr", PointsAmount = 250, StampsAmount = 3
            }
        };
        // Both block calls succeed; calls records every method name and argument list, so the test
        // can see whether a request went out.
        var (service, calls) = Edge<ILoyaltyCardService>.Create(
            ("BlockCardAsync", _ => Done), ("BlockAndReissueCardAsync", _ => Done), NoCodeRefresh);
        var manager = new LoyaltyCardManager(service, Edge<ILoyaltyManager>.Create().Api, user);

        Assert.True((await manager.BlockCardAsync()).IsSuccess);
        Assert.Equal(LoyaltyCardStatus.Blocked, user.LoyaltyCard.CardStatus);
        Assert.Equal(("2010123412341234", "123", "qr", 250m), (user.LoyaltyCard.CardNumber, user.LoyaltyCard.Cvc, user.LoyaltyCard.QrCode, user.LoyaltyCard.PointsAmount));

        // The number typed with spaces equals the current card number once the spaces are removed,
        // so it is refused as a duplicate.
        var duplicate = await manager.BlockAndReissueCardAsync("2010 1234 1234 1234", "321");
        Assert.IsType<CardNumberDuplicateError>(duplicate.Error);
        // No reissue request was sent for the duplicate: the refusal happens before the service is
        // called.
        Assert.DoesNotContain(calls.Calls, c => c.Method == "BlockAndReissueCardAsync");

        Assert.True((await manager.BlockAndReissueCardAsync("2775 0000 1111 2222", "321")).IsSuccess);
        // The service receives the number with its spaces stripped and the code unchanged.
        Assert.Equal(new object[] { "2775000011112222", "321" }, calls.Calls[^1].Args);
        Assert.Equal(LoyaltyCardStatus.Active, user.LoyaltyCard.CardStatus);
        Assert.Equal("2775000011112222", user.LoyaltyCard.CardNumber);
        // After the reissue the CVC and QR code are null and both balances are zero.
        Assert.Equal((null, null, 0m, 0m), (user.LoyaltyCard.Cvc, user.LoyaltyCard.QrCode, user.LoyaltyCard.PointsAmount, user.LoyaltyCard.StampsAmount));
    }

    /// <summary>
    /// No loyalty id gives NotRollout whatever the status; SilentRollout also gives NotRollout,
    /// ClosedByFraud counts as Blocked and Active stays Active.
    /// </summary>
    [Theory]
    [InlineData(null, LoyaltyCardStatus.Active, LoyaltyCardState.NotRollout)]
    [InlineData("L-1", LoyaltyCardStatus.SilentRollout, LoyaltyCardState.NotRollout)]
    [InlineData("L-1", LoyaltyCardStatus.ClosedByFraud, LoyaltyCardState.Blocked)]
    [InlineData("L-1", LoyaltyCardStatus.Active, LoyaltyCardState.Active)]
    public async Task The_card_state_comes_from_the_loyalty_id_and_the_refreshed_card_status(string loyaltyId, LoyaltyCardStatus status, LoyaltyCardState state)
    {
        var user = new SignedInUser
        {
            Profile = new ProfileModel { LoyaltyId = loyaltyId },
            LoyaltyCard = new LoyaltyCardEntity { CardNumber = "2775000000000017", CardStatus = status }
        };
        var (loyalty, balance) = Edge<ILoyaltyManager>.Create();
        var manager = new LoyaltyCardManager(Edge<ILoyaltyCardService>.Create(NoCodeRefresh).Api, loyalty, user);

        Assert.Equal(state, await manager.GetCardState());
        // The loyalty manager is called once only when a loyalty id is present; with no id the
        // state is decided without it.
        Assert.Equal(loyaltyId == null ? 0 : 1, balance.Calls.Count);
    }
}
