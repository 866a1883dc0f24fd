// Stand-in for the Android host (Mono.Android): Android.Views.Animations. Without frames an animation
// started on a view ends on the next turn of the main loop, raising its start and end events.
using System;
using Android.Animation;
using Android.OS;
using Android.Runtime;

namespace Android.Views.Animations
{
    [Register("android/view/animation/Interpolator")]
    public interface IInterpolator : ITimeInterpolator
    {
    }

    [Register("android/view/animation/BaseInterpolator")]
    public abstract class BaseInterpolator : Java.Lang.Object, IInterpolator
    {
        public abstract float GetInterpolation(float input);
    }

    [Register("android/view/animation/LinearInterpolator")]
    public class LinearInterpolator : BaseInterpolator
    {
        public override float GetInterpolation(float input) => input;
    }

    [Register("android/view/animation/AccelerateDecelerateInterpolator")]
    public class AccelerateDecelerateInterpolator : BaseInterpolator
    {
        public override float GetInterpolation(float input) => (float)(Math.Cos((input + 1) * Math.PI) / 2.0) + 0.5f;
    }

    [Register("android/view/animation/DecelerateInterpolator")]
    public class DecelerateInterpolator : BaseInterpolator
    {
        public override float GetInterpolation(float input) => 1f - (1f - input) * (1f - input);
    }

    [Register("android/view/animation/AccelerateInterpolator")]
    public class AccelerateInterpolator : BaseInterpolator
    {
        public override float GetInterpolation(float input) => input * input;
    }

    [Register("android/view/animation/OvershootInterpolator")]
    public class OvershootInterpolator : BaseInterpolator
    {
        private readonly float _tension = 2f;

        public OvershootInterpolator()
        {
        }

        public OvershootInterpolator(float tension) => _tension = tension;

        public override float GetInterpolation(float t)
        {
            t -= 1f;
            return t * t * ((_tension + 1) * t + _tension) + 1f;
        }
    }

    [Register("android/view/animation/Animation")]
    public abstract class Animation : Java.Lang.Object
    {
        public const int Infinite = -1;

        public long Duration { get; set; }

        public long StartOffset { get; set; }

        public long StartTime { get; set; }

        public int RepeatCount { get; set; }

        public RepeatMode RepeatMode { get; set; } = RepeatMode.Restart;

        public IInterpolator Interpolator { get; set; }

        public event EventHandler<AnimationStartEventArgs> AnimationStart;

        public event EventHandler<AnimationEndEventArgs> AnimationEnd;

        /// <summary>
        /// Does nothing here; on Android Cancel stops a running animation and raises its end event.
        /// </summary>
        public void Cancel()
        {
        }

        internal void RunOn(View view)
        {
            view.Animation = this;
            AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
            if (RepeatCount == Infinite)
                return;
            Looper.MainLooper.Post(() => AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this)));
        }

        public class AnimationStartEventArgs : EventArgs
        {
            public AnimationStartEventArgs(Animation animation) => Animation = animation;

            public Animation Animation { get; }
        }

        public class AnimationEndEventArgs : EventArgs
        {
            public AnimationEndEventArgs(Animation animation) => Animation = animation;

            public Animation Animation { get; }
        }
    }

    [Register("android/view/animation/AlphaAnimation")]
    public class AlphaAnimation : Animation
    {
        /// <summary>
        /// Both alpha values are ignored, so the view is never faded as it is on Android.
        /// </summary>
        public AlphaAnimation(float fromAlpha, float toAlpha)
        {
        }
    }

    public enum RepeatMode
    {
        Restart = 1,
        Reverse = 2,
    }
}
