namespace Lanmerio.Common.Helpers
{
    /// <summary>
    /// The app's colour themes; the splash screen keeps the one it is drawn in.
    /// </summary>
    public static class ThemeHelper
    {
        public enum ThemeEnum
        {
            Light,
            Dark
        }
    }
}
