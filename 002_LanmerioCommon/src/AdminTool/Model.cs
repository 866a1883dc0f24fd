/*
 * Enums for how a promotion opens, where it sits, and the maintenance mode.
 */
using Lanmerio.Common.AdminTool.DTO;
using Lanmerio.Common.AdminTool.Models;
using Newtonsoft.Json.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Lanmerio.Common.AdminTool
{
    public enum PromotionKind
    {
        [EnumMember(Value = "native")]
        Native,
        [EnumMember(Value = "web")]
        Webview,
        [EnumMember(Value = "catalog")]
        Catalog,
        /// <summary>
        /// HtmlNative and Link share the values of Native and Webview, so comparisons can't tell
        /// them apart.
        /// </summary>
        HtmlNative = Native,
        Link = Webview
    }

    /// <summary>
    /// Position has no EnumMember strings and orders its members differently from
    /// PromotionPosition, so the numbers don't line up: Body is 1 here and 3 there, SeasonOffers is
    /// 9 here and 8 there.
    /// </summary>
    public enum Position
    {
        FirstSlider,
        Body,
        SecondSlider,
        ThirdSlider,
        Loyalty,
        MyOffers,
        DigitalCatalog,
        PromotionsNews,
        CategorySubcategory,
        SeasonOffers,
        Brands,
        Unknown
    }

    public enum MaintenanceType
    {
        /// <summary>
        /// Numbering starts at 1, so default(MaintenanceType), which is 0, is not a named member.
        /// </summary>
        Disabled = 1,
        Warning = 2,
        DelayedBlocking = 3,
        InstantBlocking = 4,
        ErrorService = 5,
    }
}
