using Lanmerio.Common.Ecom;

namespace Lanmerio.Android.Extensions;

/// <summary>
/// Built-in images of the catalogue's fixed categories, which come without an image URL.
/// </summary>
public static class CategoryTypeExtensions
{
    public static int? ToImageResource(this CategoryType type) => type switch
    {
        CategoryType.CashbackAvailable => Resource.Drawable.category_cashback,
        CategoryType.SuperPrice => Resource.Drawable.category_super_price,
        _ => null
    };
}
