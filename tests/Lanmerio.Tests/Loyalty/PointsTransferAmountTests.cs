using System.Threading.Tasks;
using Lanmerio.Common.Common;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Points;
using Lanmerio.Tests.Profile;
using Xunit;

namespace Lanmerio.Tests.Loyalty;

/// <summary>
/// The amount typed on the transfer-by-phone screen is checked against the balance the previous
/// screen handed over: points against their whole part, stamps against the stamps balance.
/// </summary>
public class PointsTransferAmountTests
{
    [Theory]
    [InlineData(LoyaltyPointType.Points, "101", false, "У вас недостаточно баллов")]
    [InlineData(LoyaltyPointType.Stamps, "101", true, "")]
    [InlineData(LoyaltyPointType.Points, "12a", false, "Введите корректное число")]
    [InlineData(LoyaltyPointType.Points, "99999999999", false, "У вас недостаточно баллов")]
    public async Task Amount_is_checked_against_the_balance_of_its_kind(LoyaltyPointType kind, string typed, bool valid, string error)
    {
        // 100.75 points and 120 stamps; the loyalty manager, admin config and transfer manager are
        // not reached while an amount is typed.
        var screen = new LoyaltyPointsTransferToNumberViewModel(
            new LoyaltyPointsTransferNavigationParameter(100, 75, 120, kind, false),
            loyaltyManager: null, Edge<IInfoMessageService>.Create().Api, adminContext: null, userContext: null,
            pointsTransferManager: null);
        await screen.Start();

        screen.PointsAmount = typed;

        Assert.Equal(valid, screen.IsAmountValid);
        Assert.Equal(error, screen.AmountErrorText);
    }
}
