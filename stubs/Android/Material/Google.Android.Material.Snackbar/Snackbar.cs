// Stand-in for the Android host (Material Components: com.google.android.material.snackbar): the base of a
// snackbar. It wraps the content in its own layout with the parent's kind of layout params; Show adds it
// to the parent and animates the content in, and it is removed again when its duration has passed.
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;

namespace Google.Android.Material.Snackbar
{
    [Register("com/google/android/material/snackbar/BaseTransientBottomBar")]
    public abstract class BaseTransientBottomBar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        private const int AnimationDuration = 250;

        private readonly ViewGroup _parent;
        private readonly IContentViewCallback _contentViewCallback;
        private bool _shown;

        protected BaseTransientBottomBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected BaseTransientBottomBar(ViewGroup parent, View content, IContentViewCallback contentViewCallback)
        {
            // Material also throws for a null content or a null callback; this stub accepts a null
            // callback and then skips its animations.
            _parent = parent ?? throw new Java.Lang.IllegalArgumentException("Transient bottom bar must have non-null parent");
            _contentViewCallback = contentViewCallback;
            var layout = new FrameLayout(parent.Context);
            layout.AddView(content);
            layout.LayoutParameters = parent is CoordinatorLayout
                ? new CoordinatorLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
                : parent is FrameLayout
                    ? new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
                    : new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            View = layout;
        }

        public View View { get; }

        public int Duration { get; private set; } = LengthShort;

        public BaseTransientBottomBar SetDuration(int duration)
        {
            Duration = duration;
            return this;
        }

        public virtual void Show()
        {
            // There is no SnackbarManager queue here, so bars show side by side, while Material
            // shows one at a time.
            if (_shown)
                return;
            _shown = true;
            _parent.AddView(View);
            _contentViewCallback?.AnimateContentIn(0, AnimationDuration);
            global::Android.App.HostDisplay.RaiseShown(this);
            var duration = Duration == LengthIndefinite ? -1 : Duration == LengthShort ? 1500 : Duration == LengthLong ? 2750 : Duration;
            if (duration >= 0)
                View.PostDelayed(Dismiss, duration);
        }

        public virtual void Dismiss()
        {
            if (!_shown)
                return;
            _shown = false;
            _contentViewCallback?.AnimateContentOut(0, AnimationDuration);
            // The bar is removed at once, not after the out animation as in Material.
            _parent.RemoveView(View);
        }
    }

    [Register("com/google/android/material/snackbar/ContentViewCallback")]
    public interface IContentViewCallback : IJavaObject
    {
        void AnimateContentIn(int delay, int duration);

        void AnimateContentOut(int delay, int duration);
    }
}
