using System.Runtime.Serialization;
using System.Web;

namespace Lanmerio.Common.AdminTool.Enums
{
    /// <summary>
    /// Trailing "*" in the wire value marks a family: the target item plus its children.
    /// </summary>
    public enum ExtraPromotionTransition
    {
        [EnumMember(Value = "to-sscan")]
        ToSScan = 1,
        [EnumMember(Value = "to-category*")]
        ToCategory = 2, // то есть, для категории конкретной и подкатегорий
        [EnumMember(Value = "to-cashback")]
        ToCashback = 3,
        [EnumMember(Value = "to-store*")]
        ToStore = 4, // то есть, для конкретного магазина и подмагазинов (если бывает у какого-то магазина)
        /// <summary>
        /// Gets no explicit value, so it follows the last one: ToCabinet is 5 and ToCart is 6.
        /// Inserting a member above shifts these numbers.
        /// </summary>
        [EnumMember(Value = "to-cabinet")]
        ToCabinet,
        [EnumMember(Value = "to-cart")]
        ToCart,
    }

    /// <summary>
    /// Where an extra promotion may appear; the values run 1 to 6, with 0 unused.
    /// </summary>
    public enum ExtraPromotionLocation
    {
        /// <summary>
        /// "*" covers a category and its subcategories.
        /// </summary>
        [EnumMember(Value = "on-category*")]
        OnCategory = 1, // то есть, для категории конкретной и подкатегорий
        [EnumMember(Value = "on-stores")]
        OnStores = 2,
        [EnumMember(Value = "on-start")]
        OnStart = 3,
        [EnumMember(Value = "on-cashback")]
        OnCashback = 4,
        [EnumMember(Value = "on-sscan")]
        OnScan = 5,
        [EnumMember(Value = "on-cart")]
        OnCart = 6,
    }
}
