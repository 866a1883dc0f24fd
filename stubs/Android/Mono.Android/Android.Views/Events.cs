// Stand-in for the Android host (Mono.Android): input events (MotionEvent, KeyEvent), the view tree
// observer, the property animator (it sets the end values at once: there are no frames here), gestures,
// menus and action modes.
using System;
using System.Collections.Generic;
using Android.Animation;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    [Register("android/view/InputEvent")]
    public abstract class InputEvent : Java.Lang.Object
    {
    }

    [Register("android/view/MotionEvent")]
    public sealed class MotionEvent : InputEvent
    {
        private float _x;
        private float _y;

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState) =>
            new MotionEvent { Action = action, _x = x, _y = y, RawX = x, RawY = y, DownTime = downTime, EventTime = eventTime };

        public static MotionEvent Obtain(MotionEvent other) =>
            new MotionEvent { Action = other.Action, _x = other._x, _y = other._y, RawX = other.RawX, RawY = other.RawY, DownTime = other.DownTime, EventTime = other.EventTime, Target = other.Target };

        /// <summary>Stand-in-only: the view the touch falls on (there are no coordinates to hit-test: the touch
        /// screen names it); the x and y are within it.</summary>
        internal View Target { get; set; }

        public MotionEventActions Action { get; set; }

        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;

        public float RawX { get; internal set; }

        public float RawY { get; internal set; }

        public long DownTime { get; private set; }

        public long EventTime { get; private set; }

        public float GetX() => _x;

        public float GetY() => _y;

        /// <summary>
        /// The pointer index is ignored: each event holds one pointer, so every index gives the
        /// same coordinates.
        /// </summary>
        public float GetX(int pointerIndex) => _x;

        public float GetY(int pointerIndex) => _y;

        public void Recycle()
        {
        }
    }

    [Flags]
    public enum MetaKeyStates
    {
        None = 0,
    }

    [Register("android/view/KeyEvent")]
    public class KeyEvent : InputEvent
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }

        /// <summary>
        /// These are fixed values: no key here ever repeats or is canceled, whatever the real key
        /// event would report.
        /// </summary>
        public int RepeatCount => 0;

        public bool IsCanceled => false;
    }

    [Register("android/view/ViewTreeObserver")]
    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        private readonly List<IOnGlobalLayoutListener> _globalLayoutListeners = new List<IOnGlobalLayoutListener>();

        public event EventHandler GlobalLayout;

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => _globalLayoutListeners.Add(listener);

        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => _globalLayoutListeners.Remove(listener);

        /// <summary>Stand-in-only: a layout pass happened (the host or a test calls it).</summary>
        public void DispatchOnGlobalLayout()
        {
            foreach (var listener in _globalLayoutListeners.ToArray())
                listener.OnGlobalLayout();
            GlobalLayout?.Invoke(this, EventArgs.Empty);
        }

        [Register("android/view/ViewTreeObserver$OnGlobalLayoutListener")]
        public interface IOnGlobalLayoutListener : IJavaObject
        {
            void OnGlobalLayout();
        }

        public class PreDrawEventArgs : EventArgs
        {
            public bool Handled { get; set; } = true;
        }

        public class ScrollChangedEventArgs : EventArgs
        {
        }
    }

    [Register("android/view/ViewPropertyAnimator")]
    public sealed class ViewPropertyAnimator : Java.Lang.Object
    {
        private readonly View _view;
        private readonly List<Action> _changes = new List<Action>();
        private Action _endAction;
        private Action _startAction;
        private Animator.IAnimatorListener _listener;

        internal ViewPropertyAnimator(View view) => _view = view;

        public long Duration { get; private set; } = 300;

        public ViewPropertyAnimator Alpha(float value) => Add(() => _view.Alpha = value);

        public ViewPropertyAnimator TranslationX(float value) => Add(() => _view.TranslationX = value);

        public ViewPropertyAnimator TranslationY(float value) => Add(() => _view.TranslationY = value);

        public ViewPropertyAnimator ScaleX(float value) => Add(() => _view.ScaleX = value);

        public ViewPropertyAnimator ScaleY(float value) => Add(() => _view.ScaleY = value);

        public ViewPropertyAnimator Rotation(float value) => Add(() => _view.Rotation = value);

        public ViewPropertyAnimator X(float value) => Add(() => _view.SetX(value));

        public ViewPropertyAnimator Y(float value) => Add(() => _view.SetY(value));

        public ViewPropertyAnimator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        /// <summary>
        /// The interpolator is ignored, since the values jump straight to their end.
        /// </summary>
        public ViewPropertyAnimator SetInterpolator(ITimeInterpolator interpolator) => this;

        /// <summary>The end values are set on the next turn of the main loop (there are no frames to draw).</summary>
        public void Start() => _view.Post(Run);

        public void Cancel()
        {
            _changes.Clear();
            _endAction = null;
        }

        private ViewPropertyAnimator Add(Action change)
        {
            _changes.Add(change);
            _view.Post(Run);
            return this;
        }

        /// <summary>
        /// Unlike Android, which moves the values over Duration, every queued value is set in one
        /// step. Each Add and Start posts another run, so the later runs find the list empty and
        /// return. The end listener gets null in place of the animator.
        /// </summary>
        private void Run()
        {
            if (_changes.Count == 0)
                return;
            var changes = _changes.ToArray();
            _changes.Clear();
            var (start, end, listener) = (_startAction, _endAction, _listener);
            _startAction = null;
            _endAction = null;
            start?.Invoke();
            foreach (var change in changes)
                change();
            end?.Invoke();
            listener?.OnAnimationEnd(null);
        }
    }

    [Register("android/view/GestureDetector")]
    public class GestureDetector : Java.Lang.Object
    {
        private readonly IOnGestureListener _listener;
        private MotionEvent _down;

        public GestureDetector(Context context, IOnGestureListener listener) => _listener = listener;

        public bool OnTouchEvent(MotionEvent e)
        {
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    _down = MotionEvent.Obtain(e);
                    return _listener.OnDown(e);
                case MotionEventActions.Up:
                    var down = _down;
                    _down = null;
                    // A fling is any release more than 50 pixels from the down point on either
                    // axis, and its velocities are those distances, not pixels per second; Android
                    // judges flings by speed. Move events are not tracked, so the scroll, long
                    // press, show press and double-tap callbacks never fire.
                    if (down != null && (Math.Abs(e.GetX() - down.GetX()) > 50 || Math.Abs(e.GetY() - down.GetY()) > 50))
                        return _listener.OnFling(down, e, e.GetX() - down.GetX(), e.GetY() - down.GetY());
                    return _listener.OnSingleTapUp(e);
                default:
                    return false;
            }
        }

        [Register("android/view/GestureDetector$OnGestureListener")]
        public interface IOnGestureListener : IJavaObject
        {
            bool OnDown(MotionEvent e);

            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);

            void OnLongPress(MotionEvent e);

            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);

            void OnShowPress(MotionEvent e);

            bool OnSingleTapUp(MotionEvent e);
        }

        [Register("android/view/GestureDetector$OnDoubleTapListener")]
        public interface IOnDoubleTapListener : IJavaObject
        {
            bool OnDoubleTap(MotionEvent e);

            bool OnDoubleTapEvent(MotionEvent e);

            bool OnSingleTapConfirmed(MotionEvent e);
        }

        [Register("android/view/GestureDetector$SimpleOnGestureListener")]
        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
        {
            public virtual bool OnDown(MotionEvent e) => false;

            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;

            public virtual void OnLongPress(MotionEvent e)
            {
            }

            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;

            public virtual void OnShowPress(MotionEvent e)
            {
            }

            public virtual bool OnSingleTapUp(MotionEvent e) => false;

            public virtual bool OnDoubleTap(MotionEvent e) => false;

            public virtual bool OnDoubleTapEvent(MotionEvent e) => false;

            public virtual bool OnSingleTapConfirmed(MotionEvent e) => false;
        }
    }

    [Register("android/view/Menu")]
    public interface IMenu : IJavaObject
    {
        IMenuItem FindItem(int id);

        IMenuItem GetItem(int index);

        int Size();
    }

    [Register("android/view/MenuItem")]
    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }

        Java.Lang.ICharSequence TitleFormatted { get; }

        bool IsChecked { get; }

        IMenuItem SetChecked(bool @checked);

        IMenuItem SetEnabled(bool enabled);

        IMenuItem SetTitle(Java.Lang.ICharSequence title);

        IMenuItem SetTitle(string title);
    }

    [Register("android/view/SearchEvent")]
    public class SearchEvent : Java.Lang.Object
    {
    }

    [Register("android/view/ActionMode")]
    public abstract class ActionMode : Java.Lang.Object
    {
        public abstract void Finish();

        [Register("android/view/ActionMode$Callback")]
        public interface ICallback : IJavaObject
        {
            bool OnActionItemClicked(ActionMode mode, IMenuItem item);

            bool OnCreateActionMode(ActionMode mode, IMenu menu);

            void OnDestroyActionMode(ActionMode mode);

            bool OnPrepareActionMode(ActionMode mode, IMenu menu);
        }
    }

    public enum ActionModeType
    {
        Primary = 0,
        Floating = 1,
    }
}
