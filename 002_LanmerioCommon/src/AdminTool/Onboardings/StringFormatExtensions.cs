namespace Lanmerio.Common.AdminTool.Onboardings;

/// <summary>
/// Fills a key template, e.g. "OnboardingShown-{0}".Format("HomePage").
/// </summary>
internal static class StringFormatExtensions
{
    public static string Format(this string format, params object[] args) => string.Format(format, args);
}
