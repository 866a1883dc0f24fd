using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Deeplinks;

namespace Lanmerio.Common.Home
{
    /// <summary>
    /// One "season offer" tile of the home screen: a promotion shown by its picture.
    /// </summary>
    public class SeasonOfferItemViewModel
    {
        public SeasonOfferItemViewModel(Promotion promotion)
        {
            Promotion = promotion;
        }

        public Promotion Promotion { get; }

        public int Id => Promotion.Id;

        public string ImageUrl => Promotion.Picture;

        public PromotionKind PromotionKind => Promotion.PromotionKind;

        public DeeplinkType? Deeplink => Promotion.Deeplink;

        public string DeeplinkId => Promotion.DeeplinkId;
    }
}
