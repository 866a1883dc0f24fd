/*
 * Lists the screen slots a promotion can be placed in, each tied by EnumMember to the snake_case
 * string that stands for it in serialized data.
 */
using Lanmerio.Common.AdminTool.Onboardings;
using Lanmerio.Common.AdminTool.Tags;
using System.Runtime.Serialization;

namespace Lanmerio.Common.AdminTool.DTO
{
    /// <summary>
    /// Акция
    /// </summary>
    public enum PromotionPosition
    {
        [EnumMember(Value = "slider")]
        Slider,
        [EnumMember(Value = "second_slider")]
        SecondSlider,
        [EnumMember(Value = "third_slider")]
        ThirdSlider,
        /// <summary>
        /// Body is carried as 'footer', so its wire string differs from the member name.
        /// </summary>
        [EnumMember(Value = "footer")]
        Body,
        [EnumMember(Value = "loyalty")]
        Loyalty,
        [EnumMember(Value = "my_offers")]
        MyOffers,
        [EnumMember(Value = "digital_catalog")]
        DigitalCatalog,
        [EnumMember(Value = "promotions_news")]
        PromotionsNews,
        [EnumMember(Value = "season_offers")]
        SeasonOffers,
        [EnumMember(Value = "category_subcategory")]
        CategorySubcategory,
        [EnumMember(Value = "brands")]
        Brands,
        /// <summary>
        /// Unknown has no EnumMember string, so none of the wire values above names it.
        /// </summary>
        Unknown,
    }
}
