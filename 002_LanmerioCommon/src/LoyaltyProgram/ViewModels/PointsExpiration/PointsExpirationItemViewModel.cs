/*
 * Feed row for one expiring amount, copying the entity's point type and point count.
 */
using System.Linq;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.LoyaltyProgram.ViewModels.Abstract;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.PointsExpiration;

public class PointsExpirationItemViewModel : FeedItemViewModel
{
    public PointsExpirationItemViewModel(ExpirationPointsEntity expirationPointsEntity)
    {
        PointType = expirationPointsEntity.PointType;
        Points = expirationPointsEntity.Points;
    }

    public ExpirationPointType PointType { get; }

    public string Title => GetTitle();
    
    public string TypeLetter => GetTitle().First().ToString();

    private decimal Points { get; }

    /// <summary>
    /// N2 gives two decimals with group separators in the current culture; for example, 1234.5
    /// becomes 1,234.50 under an English culture.
    /// </summary>
    public string PointsFormat => $"{Points:N2}";

    private string GetTitle()
    {
        // A point type not listed here gets an empty title.
        return PointType switch
        {
            ExpirationPointType.Points => "Баллы",
            ExpirationPointType.EPoints => "Экспресс-баллы",
            ExpirationPointType.PromoPoints => "Марки",
            _ => string.Empty
        };
    }
}
