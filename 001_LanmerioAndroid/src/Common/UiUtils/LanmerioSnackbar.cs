using Android.Content;
using Android.Graphics;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.CoordinatorLayout.Widget;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Helpers;
using Lanmerio.Common.Common;
using Google.Android.Material.Snackbar;
using Java.Lang;
using Android.Widget;

namespace Lanmerio.Android.Common.UiUtils
{
    /// <summary>
    /// A transient bar that Make places at the top of its parent instead of the bottom.
    /// </summary>
    public class LanmerioSnackbar : BaseTransientBottomBar
    {
        /// <summary>
        /// Needed by the Android runtime to wrap an existing Java instance.
        /// </summary>
        public LanmerioSnackbar(nint javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        private LanmerioSnackbar(ViewGroup parent, LanmerioSnackbarView content) : base(parent, content, new LanmerioSnackbarContentViewCallback(content))
        {
            Init(parent);
        }

        private void Init(ViewGroup parent)
        {
            // A transparent background and zero padding leave the inflated layout to define the
            // whole look.
            View.SetBackgroundColor(new Color(ContextCompat.GetColor(parent.Context, global::Android.Resource.Color.Transparent)));
            View.SetPadding(0, 0, 0, 0);
        }

        public static LanmerioSnackbar Make(ViewGroup parent, string message, SnackbarImage image, int topMargin)
        {
            // Throws when neither a CoordinatorLayout nor a FrameLayout exists up the tree.
            var suitableParent = FindSuitableParent(parent);
            if (suitableParent == null)
            {
                throw new IllegalArgumentException("No suitable parent found from the given view. Please provide a valid view.");
            }
            parent = suitableParent;
            // The layout's root must be a LanmerioSnackbarView, otherwise the cast yields null. It
            // is inflated with attachToRoot false, so the bar itself adds it.
            var content = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.snack_bar_lanmerio, parent, false) as LanmerioSnackbarView;
            content.MessageLabel.Text = message;
            // The icon is hidden for NoImage and only gets an image resource otherwise.
            content.IconImage.SetVisibility(!image.Equals(SnackbarImage.NoImage));
            if (!image.Equals(SnackbarImage.NoImage))
            {
                content.IconImage.SetImageResource(SnackbarImageHelper.GetImageId(image));
            }

            var snackbar = new LanmerioSnackbar(parent, content);
            var layoutParams = snackbar.View.LayoutParameters;
            // Only CoordinatorLayout and FrameLayout params are moved to the top with the margin.
            // Any other params keep their gravity but still get wrap-content height.
            if (snackbar.View.LayoutParameters is CoordinatorLayout.LayoutParams coordinatorLayoutParams)
            {
                coordinatorLayoutParams.Gravity = (int)GravityFlags.Top;
                coordinatorLayoutParams.TopMargin = topMargin;
            }
            else if (snackbar.View.LayoutParameters is global::Android.Widget.FrameLayout.LayoutParams frameLayoutParams)
            {
                frameLayoutParams.Gravity = GravityFlags.Top;
                frameLayoutParams.TopMargin = topMargin;
            }
            layoutParams.Height = ConstraintLayout.LayoutParams.WrapContent;
            snackbar.View.LayoutParameters = layoutParams;

            return snackbar;
        }

        /// <summary>
        /// Walks up from the view and returns the first CoordinatorLayout or the decor content
        /// FrameLayout. Otherwise it returns the outermost FrameLayout seen, or null.
        /// </summary>
        private static ViewGroup FindSuitableParent(ViewGroup view)
        {
            ViewGroup fallback = null;
            do
            {
                if (view is CoordinatorLayout)
                {
                    // We've found a CoordinatorLayout, use it
                    return view;
                }
                if (view is global::Android.Widget.FrameLayout)
                {
                    if (view.Id == global::Android.Resource.Id.Content)
                    {
                        // If we've hit the decor content view, then we didn't find a
                        // CoL in the
                        // hierarchy, so use it.
                        return view;
                    }

                    // It's not the content view but we'll use it as our fallback
                    fallback = view;
                }
                if (view != null)
                {
                    // Else, we will loop and crawl up the view hierarchy and try to
                    // find a parent
                    view = (view as View)?.Parent as ViewGroup;
                }
            }
            while (view != null);

            // If we reach here then we didn't find a CoL or a suitable content
            // view so we'll fallback
            return fallback;
        }
    }
}
