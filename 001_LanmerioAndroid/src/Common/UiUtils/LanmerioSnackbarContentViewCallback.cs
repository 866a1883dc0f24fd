/*
 * Content animation for the custom snackbar: on show, its icon scales up from nothing on both axes
 * with an overshoot, and on hide nothing is animated.
 */
using Android.Animation;
using Android.Views;
using Android.Views.Animations;
using Google.Android.Material.Snackbar;
using Java.Lang;

namespace Lanmerio.Android.Common.UiUtils
{
    public class LanmerioSnackbarContentViewCallback : Object, IContentViewCallback
    {

        private readonly LanmerioSnackbarView _lanmerioSnackbarView;

        public LanmerioSnackbarContentViewCallback(LanmerioSnackbarView lanmerioSnackbarView)
        {
            _lanmerioSnackbarView = lanmerioSnackbarView;
        }

        /// <summary>
        /// The delay and duration passed in are ignored; the icon starts 100 ms late and takes 450
        /// ms.
        /// </summary>
        public void AnimateContentIn(int p0, int p1)
        {
            var scaleX = ObjectAnimator.OfFloat(_lanmerioSnackbarView.IconImage, View.ScaleXs, 0f, 1f);
            var scaleY = ObjectAnimator.OfFloat(_lanmerioSnackbarView.IconImage, View.ScaleYs, 0f, 1f);
            var set = new AnimatorSet();
            // Both scales run together, so the icon grows uniformly.
            set.PlayTogether(scaleX, scaleY);
            set.SetInterpolator(new OvershootInterpolator());
            set.SetDuration(450);
            set.StartDelay = 100;
            set.Start();
        }

        public void AnimateContentOut(int p0, int p1)
        {
            //Left empty intentionally
        }
    }
}
