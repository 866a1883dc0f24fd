namespace Lanmerio.Common.Platforms.Resources;

/// <summary>
/// Shared interface strings.
/// </summary>
public static class AppStrings
{
    public static string LoyaltyTabName => "Кешбэк";
}
