using System.Runtime.Serialization;

namespace Lanmerio.Common.Ecom.Products.ViewModels;

/// <summary>
/// How the values of a product modification are shown: as text options or as colour or image
/// tiles.
/// </summary>
public enum ProductModificationViewType
{
    [EnumMember(Value = "options")]
    Options,

    [EnumMember(Value = "image")]
    Image,

    [EnumMember(Value = "color_picker")]
    ColorPicker,

    [EnumMember(Value = "gift_card_type")]
    GiftCardType,

    Color = ColorPicker
}
