/*
 * Turns horizontal flings on a view into a yes/no callback. Register an instance as the view's
 * touch listener, and it passes each touch event to its own GestureDetector. A qualifying
 * right-to-left swipe calls the callback with true, and a left-to-right swipe calls it with false.
 * Thresholds scale with the parent view's width.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using AndroidX.Core.Widget;
using Java.Lang;
using System;
using Exception = System.Exception;

namespace Lanmerio.Android.Onboardings
{
    public class OnboardingGestureDetector : GestureDetector.SimpleOnGestureListener, View.IOnTouchListener
    {
        private readonly Action<bool> _callback;
        private readonly View _parent;
        private readonly GestureDetector _detector;

        public OnboardingGestureDetector(Action<bool> callback, View parent)
        {
            _callback = callback;
            _parent = parent;
            _detector = new GestureDetector(parent.Context, this);
        }

        public bool OnTouch(View? v, MotionEvent? e)
        {
            // The detector's result is returned as is, so an event it does not handle is left for
            // other listeners.
            return _detector.OnTouchEvent(e);
        }

        public override bool OnFling(MotionEvent? e1, MotionEvent? e2, float velocityX, float velocityY)
        {
            bool result = false;
            try
            {
                // Both limits are a quarter of the width. For example, a 1000 px wide view needs
                // more than 250 px of horizontal travel and more than 250 px/s of horizontal
                // velocity.
                float distanceThreshold = _parent.Width * 0.25f,
                    distanceVelocityThreshold = _parent.Width * 0.25f,
                    diffY = e2.GetY() - e1.GetY(),
                    diffX = e2.GetX() - e1.GetX();
                // The swipe must be mostly horizontal, so diagonal drags and vertical scrolls are
                // ignored.
                if (System.Math.Abs(diffX) > System.Math.Abs(diffY) && System.Math.Abs(diffX) > distanceThreshold &&
                    System.Math.Abs(velocityX) > distanceVelocityThreshold)
                {
                    // Positive diffX means the finger moved right. This reports false and leaves
                    // the fling unconsumed.
                    if (diffX > 0)
                    {
                        _callback(false);
                        return false;
                    }

                    _callback(true);
                    result = true;
                }
            }
            catch (Exception exception)
            {
                // Any exception, such as from a missing start event, is swallowed, and the fling
                // is reported as unhandled.
                var _ = exception.StackTrace;
            }

            return result;
        }
    }
}
