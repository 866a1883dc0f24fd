// Stand-in for the Android host (Material Components: com.google.android.material.badge.BadgeDrawable),
// the count badge on a navigation item; it keeps its number, colours and visibility, and its item's view
// shows it.
using Android.Runtime;

namespace Google.Android.Material.Badge
{
    [Register("com/google/android/material/badge/BadgeDrawable")]
    public class BadgeDrawable : global::Android.Graphics.Drawables.Drawable
    {
        private int? _number;

        /// <summary>The badge is drawn on its item's view: the view shows its number (none: a dot) while it is visible.</summary>
        internal BadgeDrawable(global::Android.Widget.TextView view)
        {
            View = view;
            Show();
        }

        internal global::Android.Widget.TextView View { get; }

        public int Number
        {
            get => _number ?? 0;
            set
            {
                _number = value;
                Show();
            }
        }

        public int BackgroundColor { get; set; }

        public int BadgeTextColor { get; set; }

        public bool IsVisible { get; private set; } = true;

        public void SetVisible(bool visible)
        {
            IsVisible = visible;
            Show();
        }

        internal void Show()
        {
            if (View == null)
                return;
            View.Text = _number?.ToString() ?? string.Empty;
            View.Visibility = IsVisible ? global::Android.Views.ViewStates.Visible : global::Android.Views.ViewStates.Gone;
        }
    }
}
