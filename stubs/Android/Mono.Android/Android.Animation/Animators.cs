// Stand-in for the Android host (Mono.Android): Android.Animation. There are no frames on this host: a
// started animator runs on the next turn of the main loop, hands its listeners the end value (one update)
// and ends; a repeating one (RepeatCount = Infinite) hands one update and keeps running until cancelled.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.Animation
{
    [Register("android/animation/TimeInterpolator")]
    public interface ITimeInterpolator : IJavaObject
    {
        float GetInterpolation(float input);
    }

    [Register("android/animation/Animator")]
    public abstract class Animator : Java.Lang.Object
    {
        private readonly List<IAnimatorListener> _listeners = new List<IAnimatorListener>();

        public virtual long StartDelay { get; set; }

        public virtual long Duration { get; set; } = 300;

        public bool IsRunning { get; protected set; }

        public bool IsStarted => IsRunning;

        public event EventHandler AnimationStart;

        public event EventHandler AnimationEnd;

        public event EventHandler AnimationCancel;

        public void AddListener(IAnimatorListener listener) => _listeners.Add(listener);

        public virtual Animator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        /// <summary>
        /// Ignored here; Android's animators use the interpolator for the in-between values, which
        /// this host never produces.
        /// </summary>
        public virtual void SetInterpolator(ITimeInterpolator value)
        {
        }

        /// <summary>
        /// StartDelay is never waited for here, unlike Android, which runs the animator only after
        /// the delay.
        /// </summary>
        public virtual void Start()
        {
            IsRunning = true;
            foreach (var listener in _listeners.ToArray())
                listener.OnAnimationStart(this);
            AnimationStart?.Invoke(this, EventArgs.Empty);
            Looper.MainLooper.Post(Run);
        }

        protected abstract bool RunFrames();

        private void Run()
        {
            if (!IsRunning)
                return;
            if (!RunFrames())
                return;
            End();
        }

        /// <summary>
        /// Unlike Android's ValueAnimator, End sets no end value: an animator ended before its
        /// posted run, or never started, hands no update, where Android jumps to the end value and
        /// tells the listeners.
        /// </summary>
        public virtual void End()
        {
            if (!IsRunning)
                return;
            IsRunning = false;
            foreach (var listener in _listeners.ToArray())
                listener.OnAnimationEnd(this);
            AnimationEnd?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Cancel()
        {
            if (!IsRunning)
                return;
            foreach (var listener in _listeners.ToArray())
                listener.OnAnimationCancel(this);
            AnimationCancel?.Invoke(this, EventArgs.Empty);
            End();
        }

        [Register("android/animation/Animator$AnimatorListener")]
        public interface IAnimatorListener : IJavaObject
        {
            void OnAnimationCancel(Animator animation);

            void OnAnimationEnd(Animator animation);

            void OnAnimationRepeat(Animator animation);

            void OnAnimationStart(Animator animation);
        }
    }

    [Register("android/animation/AnimatorListenerAdapter")]
    public abstract class AnimatorListenerAdapter : Java.Lang.Object, Animator.IAnimatorListener
    {
        public virtual void OnAnimationCancel(Animator animation)
        {
        }

        public virtual void OnAnimationEnd(Animator animation)
        {
        }

        public virtual void OnAnimationRepeat(Animator animation)
        {
        }

        public virtual void OnAnimationStart(Animator animation)
        {
        }
    }

    [Register("android/animation/ValueAnimator")]
    public class ValueAnimator : Animator
    {
        public const int Infinite = -1;

        private readonly List<IAnimatorUpdateListener> _updateListeners = new List<IAnimatorUpdateListener>();
        private Java.Lang.Object[] _values = Array.Empty<Java.Lang.Object>();

        public Java.Lang.Object AnimatedValue { get; private set; }

        public float AnimatedFraction { get; private set; }

        public int RepeatCount { get; set; }

        public ValueAnimatorRepeatMode RepeatMode { get; set; } = ValueAnimatorRepeatMode.Restart;

        public event EventHandler<AnimatorUpdateEventArgs> Update;

        public static ValueAnimator OfInt(params int[] values) => new ValueAnimator { _values = Array.ConvertAll(values, v => (Java.Lang.Object)new Java.Lang.Integer(v)) };

        public static ValueAnimator OfArgb(params int[] values) => OfInt(values);

        public static ValueAnimator OfFloat(params float[] values) => new ValueAnimator { _values = Array.ConvertAll(values, v => (Java.Lang.Object)new Java.Lang.Float(v)) };

        public void SetIntValues(params int[] values) => _values = Array.ConvertAll(values, v => (Java.Lang.Object)new Java.Lang.Integer(v));

        public void SetFloatValues(params float[] values) => _values = Array.ConvertAll(values, v => (Java.Lang.Object)new Java.Lang.Float(v));

        public new ValueAnimator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        public void AddUpdateListener(IAnimatorUpdateListener listener) => _updateListeners.Add(listener);

        /// <summary>One update with the end value; a repeating animator keeps running.</summary>
        protected override bool RunFrames()
        {
            AnimatedFraction = 1f;
            AnimatedValue = _values.Length > 0 ? _values[_values.Length - 1] : null;
            foreach (var listener in _updateListeners.ToArray())
                listener.OnAnimationUpdate(this);
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
            // OnAnimationRepeat is never called and RepeatMode is ignored; a finite RepeatCount
            // above zero still ends after this one update, where Android repeats it.
            return RepeatCount != Infinite;
        }

        [Register("android/animation/ValueAnimator$AnimatorUpdateListener")]
        public interface IAnimatorUpdateListener : IJavaObject
        {
            void OnAnimationUpdate(ValueAnimator animation);
        }

        public class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation) => Animation = animation;

            public ValueAnimator Animation { get; }
        }
    }

    public enum ValueAnimatorRepeatMode
    {
        Restart = 1,
        Reverse = 2,
    }

    [Register("android/animation/ObjectAnimator")]
    public sealed class ObjectAnimator : ValueAnimator
    {
        private Java.Lang.Object _target;
        private string _property;

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values)
        {
            var animator = new ObjectAnimator { _target = target, _property = propertyName };
            animator.SetFloatValues(values);
            return animator;
        }

        public static ObjectAnimator OfFloat(Java.Lang.Object target, Android.Util.Property property, params float[] values)
        {
            var animator = new ObjectAnimator { _target = target, _propertyObject = property };
            animator.SetFloatValues(values);
            return animator;
        }

        private Android.Util.Property _propertyObject;

        public static ObjectAnimator OfInt(Java.Lang.Object target, string propertyName, params int[] values)
        {
            var animator = new ObjectAnimator { _target = target, _property = propertyName };
            animator.SetIntValues(values);
            return animator;
        }

        /// <summary>The end value is set on the target view's property of that name.</summary>
        protected override bool RunFrames()
        {
            var running = base.RunFrames();
            if (_propertyObject != null && _target != null && AnimatedValue != null)
                _propertyObject.Set(_target, AnimatedValue);
            if (_target is Android.Views.View view && AnimatedValue is Java.Lang.Float value)
            {
                // Only these six float properties of a View are set; Android finds a setter for
                // any property name by reflection, so other names, and OfInt by name, change
                // nothing here.
                switch (_property)
                {
                    case "alpha": view.Alpha = value.Value; break;
                    case "translationX": view.TranslationX = value.Value; break;
                    case "translationY": view.TranslationY = value.Value; break;
                    case "scaleX": view.ScaleX = value.Value; break;
                    case "scaleY": view.ScaleY = value.Value; break;
                    case "rotation": view.Rotation = value.Value; break;
                }
            }
            return running;
        }
    }

    [Register("android/animation/AnimatorSet")]
    public sealed class AnimatorSet : Animator
    {
        private readonly List<Animator> _animators = new List<Animator>();

        public void PlayTogether(params Animator[] items) => _animators.AddRange(items);

        public new AnimatorSet SetDuration(long duration)
        {
            Duration = duration;
            foreach (var animator in _animators)
                animator.SetDuration(duration);
            return this;
        }

        public override void SetInterpolator(ITimeInterpolator value)
        {
            foreach (var animator in _animators)
                animator.SetInterpolator(value);
        }

        public override void Start()
        {
            foreach (var animator in _animators)
                animator.Start();
            base.Start();
        }

        /// <summary>
        /// The set ends on the next turn even while a child, such as an infinite one, still runs;
        /// Android's set ends only when all its children have.
        /// </summary>
        protected override bool RunFrames() => true;

        public override void Cancel()
        {
            foreach (var animator in _animators)
                animator.Cancel();
            base.Cancel();
        }
    }

    /// <summary>
    /// This class has none of Android's LayoutTransition members or animations.
    /// </summary>
    [Register("android/animation/LayoutTransition")]
    public class LayoutTransition : Java.Lang.Object
    {
    }

    public enum LayoutTransitionType
    {
        ChangeAppearing = 0,
        ChangeDisappearing = 1,
        Appearing = 2,
        Disappearing = 3,
        Changing = 4,
    }

    [Register("android/animation/ArgbEvaluator")]
    public class ArgbEvaluator : Java.Lang.Object
    {
    }
}

namespace Java.Lang
{
    public sealed class Float : Boxed<float>
    {
        public Float(float value) : base(value)
        {
        }
    }
}
