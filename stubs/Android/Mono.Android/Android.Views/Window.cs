// Stand-in for the Android host (Mono.Android): android.view.Window, an activity's or dialog's window: its
// decor view holds the content view (id android.R.id.content); flags and attributes are kept.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views.Accessibility;
using Android.Widget;

namespace Android.Views
{
    /// <summary>
    /// In Android this class is abstract and gets a platform subclass. Here it is concrete and is
    /// built directly around a plain FrameLayout decor view.
    /// </summary>
    [Register("android/view/Window")]
    public class Window : Java.Lang.Object
    {
        private readonly FrameLayout _decorView;

        internal Window(Context context)
        {
            Context = context;
            _decorView = new FrameLayout(context);
            Content = new FrameLayout(context) { Id = Android.Resource.Id.Content };
            _decorView.AddView(Content);
            // In Android a new Window has no callback until its activity or dialog sets one. This
            // stub starts with DecorCallback, which sends input to the decor view and ignores
            // everything else.
            Callback = new DecorCallback(this);
        }

        public Context Context { get; }

        public View DecorView => _decorView;

        internal FrameLayout Content { get; }

        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();

        public ICallback Callback { get; set; }

        public Android.Graphics.Color StatusBarColor { get; set; }

        public Android.Graphics.Color NavigationBarColor { get; set; }

        public View CurrentFocus => _decorView.FindFocus();

        public View FindViewById(int id) => _decorView.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => _decorView.FindViewById<T>(id);

        public void SetContentView(View view)
        {
            Content.RemoveAllViews();
            Content.AddView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public void SetContentView(int layoutResId)
        {
            Content.RemoveAllViews();
            LayoutInflater.From(Context).Inflate(layoutResId, Content, true);
        }

        /// <summary>
        /// Attributes.Flags changes but no callback is told. Android's flag setters also call the
        /// callback's OnWindowAttributesChanged.
        /// </summary>
        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);

        public void SetSoftInputMode(SoftInput mode) => Attributes.SoftInputMode = mode;

        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;

        public void SetNavigationBarColor(Android.Graphics.Color color) => NavigationBarColor = color;

        public void SetBackgroundDrawable(Drawable drawable) => _decorView.Background = drawable;

        public bool SuperDispatchTouchEvent(MotionEvent e) => _decorView.DispatchTouchEvent(e);

        /// <summary>
        /// The key event goes only to the currently focused view, and the result is false when
        /// nothing has focus. Android dispatches it through the decor view.
        /// </summary>
        public bool SuperDispatchKeyEvent(KeyEvent e) => _decorView.FindFocus()?.DispatchKeyEvent(e) ?? false;

        /// <summary>
        /// These three return a fixed false here. In Android they pass the event down the decor
        /// view.
        /// </summary>
        public bool SuperDispatchKeyShortcutEvent(KeyEvent e) => false;

        public bool SuperDispatchGenericMotionEvent(MotionEvent e) => false;

        public bool SuperDispatchTrackballEvent(MotionEvent e) => false;

        internal void Attach() => _decorView.DispatchAttached(true);

        internal void Detach() => _decorView.DispatchAttached(false);

        [Register("android/view/Window$Callback")]
        public interface ICallback : IJavaObject
        {
            bool DispatchGenericMotionEvent(MotionEvent e);

            bool DispatchKeyEvent(KeyEvent e);

            bool DispatchKeyShortcutEvent(KeyEvent e);

            bool DispatchPopulateAccessibilityEvent(AccessibilityEvent e);

            bool DispatchTouchEvent(MotionEvent e);

            bool DispatchTrackballEvent(MotionEvent e);

            void OnActionModeFinished(ActionMode mode);

            void OnActionModeStarted(ActionMode mode);

            void OnAttachedToWindow();

            void OnContentChanged();

            bool OnCreatePanelMenu(int featureId, IMenu menu);

            View OnCreatePanelView(int featureId);

            void OnDetachedFromWindow();

            bool OnMenuItemSelected(int featureId, IMenuItem item);

            bool OnMenuOpened(int featureId, IMenu menu);

            void OnPanelClosed(int featureId, IMenu menu);

            bool OnPreparePanel(int featureId, View view, IMenu menu);

            bool OnSearchRequested();

            bool OnSearchRequested(SearchEvent searchEvent);

            void OnWindowAttributesChanged(WindowManagerLayoutParams attrs);

            void OnWindowFocusChanged(bool hasFocus);

            ActionMode OnWindowStartingActionMode(ActionMode.ICallback callback);

            ActionMode OnWindowStartingActionMode(ActionMode.ICallback callback, ActionModeType type);
        }

        /// <summary>The window's own callback: input goes to the decor view.</summary>
        private sealed class DecorCallback : Java.Lang.Object, ICallback
        {
            private readonly Window _window;

            public DecorCallback(Window window) => _window = window;

            public bool DispatchGenericMotionEvent(MotionEvent e) => _window.SuperDispatchGenericMotionEvent(e);

            public bool DispatchKeyEvent(KeyEvent e) => _window.SuperDispatchKeyEvent(e);

            public bool DispatchKeyShortcutEvent(KeyEvent e) => _window.SuperDispatchKeyShortcutEvent(e);

            public bool DispatchPopulateAccessibilityEvent(AccessibilityEvent e) => false;

            public bool DispatchTouchEvent(MotionEvent e) => _window.SuperDispatchTouchEvent(e);

            public bool DispatchTrackballEvent(MotionEvent e) => _window.SuperDispatchTrackballEvent(e);

            public void OnActionModeFinished(ActionMode mode)
            {
            }

            public void OnActionModeStarted(ActionMode mode)
            {
            }

            public void OnAttachedToWindow()
            {
            }

            public void OnContentChanged()
            {
            }

            public bool OnCreatePanelMenu(int featureId, IMenu menu) => false;

            public View OnCreatePanelView(int featureId) => null;

            public void OnDetachedFromWindow()
            {
            }

            public bool OnMenuItemSelected(int featureId, IMenuItem item) => false;

            public bool OnMenuOpened(int featureId, IMenu menu) => false;

            public void OnPanelClosed(int featureId, IMenu menu)
            {
            }

            public bool OnPreparePanel(int featureId, View view, IMenu menu) => false;

            public bool OnSearchRequested() => false;

            public bool OnSearchRequested(SearchEvent searchEvent) => false;

            public void OnWindowAttributesChanged(WindowManagerLayoutParams attrs)
            {
            }

            public void OnWindowFocusChanged(bool hasFocus)
            {
            }

            public ActionMode OnWindowStartingActionMode(ActionMode.ICallback callback) => null;

            public ActionMode OnWindowStartingActionMode(ActionMode.ICallback callback, ActionModeType type) => null;
        }
    }

    [Register("android/view/WindowManager$LayoutParams")]
    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent)
        {
        }

        public WindowManagerFlags Flags { get; set; }

        public SoftInput SoftInputMode { get; set; }

        public GravityFlags Gravity { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public float ScreenBrightness { get; set; } = -1f;
    }

    [Register("android/view/WindowManager")]
    public interface IWindowManager : IViewManager
    {
        Display DefaultDisplay { get; }
    }

    [Register("android/view/Display")]
    public class Display : Java.Lang.Object
    {
        public void GetMetrics(Android.Util.DisplayMetrics outMetrics)
        {
            var metrics = Android.Content.Res.Resources.System.DisplayMetrics;
            outMetrics.WidthPixels = metrics.WidthPixels;
            outMetrics.HeightPixels = metrics.HeightPixels;
            outMetrics.Density = metrics.Density;
        }

        /// <summary>
        /// Returns the same numbers as GetMetrics. In Android the real metrics include the areas
        /// taken by system decorations. Both calls copy only width, height and density, while
        /// Android also fills the dpi fields.
        /// </summary>
        public void GetRealMetrics(Android.Util.DisplayMetrics outMetrics) => GetMetrics(outMetrics);

        public void GetSize(Android.Graphics.Point outSize)
        {
            var metrics = Android.Content.Res.Resources.System.DisplayMetrics;
            outSize.X = metrics.WidthPixels;
            outSize.Y = metrics.HeightPixels;
        }
    }

    internal sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();

        /// <summary>
        /// Only the layout parameters are stored and the view is not shown anywhere. RemoveView
        /// does nothing at all. In Android these calls add, update and remove a separate window.
        /// </summary>
        public void AddView(View view, ViewGroup.LayoutParams @params) => view.LayoutParameters = @params;

        public void RemoveView(View view)
        {
        }

        public void UpdateViewLayout(View view, ViewGroup.LayoutParams @params) => view.LayoutParameters = @params;
    }
}

namespace Android.Views.Accessibility
{
    [Register("android/view/accessibility/AccessibilityEvent")]
    public sealed class AccessibilityEvent : Java.Lang.Object
    {
    }

    [System.Flags]
    public enum EventTypes
    {
        ViewClicked = 1,
        ViewFocused = 8,
        WindowStateChanged = 32,
        Announcement = 16384,
    }
}
