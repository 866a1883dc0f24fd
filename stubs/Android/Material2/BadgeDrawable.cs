// Stand-in for the Android host (Material Components: com.google.android.material.badge.BadgeDrawable),
// the count badge on a navigation item; it keeps its number, colours and visibility.
using Android.Runtime;

namespace Google.Android.Material.Badge
{
    [Register("com/google/android/material/badge/BadgeDrawable")]
    public class BadgeDrawable : global::Android.Graphics.Drawables.Drawable
    {
        internal BadgeDrawable()
        {
        }

        public int Number { get; set; }

        public int BackgroundColor { get; set; }

        public int BadgeTextColor { get; set; }

        public bool IsVisible { get; private set; } = true;

        public void SetVisible(bool visible) => IsVisible = visible;
    }
}
