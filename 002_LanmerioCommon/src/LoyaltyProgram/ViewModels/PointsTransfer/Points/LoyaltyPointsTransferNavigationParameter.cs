/*
 * Carries the balances and options handed to the points transfer screen, and can be serialized
 * with Newtonsoft.Json.
 */
using Lanmerio.Common.LoyaltyProgram.Enums;
using Newtonsoft.Json;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Points;

public class LoyaltyPointsTransferNavigationParameter
{
    /// <summary>
    /// Deserialization uses this empty constructor and then fills the public setters.
    /// </summary>
    [JsonConstructor]
    public LoyaltyPointsTransferNavigationParameter() { }

    public LoyaltyPointsTransferNavigationParameter(
        int points,
        int pointsFraction,
        int stamps,
        LoyaltyPointType pointType,
        bool replacePrevious)
    {
        PointsBalanceInt = points;
        PointsBalanceFraction = pointsFraction;
        StampsBalance = stamps;
        PointType = pointType;
        ReplacePrevious = replacePrevious;
    }

    public LoyaltyPointType PointType { get; set; }
    public bool ReplacePrevious { get; set; }
    /// <summary>
    /// The points balance is stored as two integers: a whole part and a fraction part.
    /// </summary>
    public int PointsBalanceInt { get; set; }
    public int PointsBalanceFraction { get; set; }
    public int StampsBalance { get; set; }
}
