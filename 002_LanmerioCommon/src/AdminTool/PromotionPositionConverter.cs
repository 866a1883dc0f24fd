/*
 * Maps the transport-level PromotionPosition enum onto the Position enum that describes where a
 * promotion appears.
 */
using Lanmerio.Common.AdminTool.DTO;

namespace Lanmerio.Common.AdminTool
{
    public static class PromotionPositionConverter
    {
        /// <summary>
        /// A null input falls back to Position.Unknown, and so does any value without an arm,
        /// instead of throwing. Slider is the only value whose name changes: it maps to
        /// FirstSlider.
        /// </summary>
        public static Position FromDTOToModel(PromotionPosition? dto) =>
            dto.HasValue
                ? dto switch
                {
                    PromotionPosition.Slider => Position.FirstSlider,
                    PromotionPosition.Body => Position.Body,
                    PromotionPosition.SecondSlider => Position.SecondSlider,
                    PromotionPosition.ThirdSlider => Position.ThirdSlider,
                    PromotionPosition.Loyalty => Position.Loyalty,
                    PromotionPosition.MyOffers => Position.MyOffers,
                    PromotionPosition.DigitalCatalog => Position.DigitalCatalog,
                    PromotionPosition.PromotionsNews => Position.PromotionsNews,
                    PromotionPosition.SeasonOffers => Position.SeasonOffers,
                    PromotionPosition.CategorySubcategory => Position.CategorySubcategory,
                    PromotionPosition.Brands => Position.Brands,
                    _ => Position.Unknown,
                } : Position.Unknown;
    }
}
