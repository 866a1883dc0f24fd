// Stand-in for the Android host (Mono.Android): android.view.View. There is no screen: a view keeps what
// is set on it (id, visibility, size, padding, layout params, listeners), sits in its parent's tree, and
// fires its events when they are raised (PerformClick / CallOnClick raise Click, PerformLongClick
// LongClick, DispatchTouchEvent Touch, RequestFocus / ClearFocus FocusChange, ScrollTo ScrollChange); a
// tap's up focuses a focusable view, taking the focus from the one that had it. Work posted to a view runs on the main loop.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
    [Register("android/view/View")]
    public partial class View : Java.Lang.Object
    {
        public const int NoId = -1;

        private ViewStates _visibility = ViewStates.Visible;
        private readonly Dictionary<int, Java.Lang.Object> _keyedTags = new Dictionary<int, Java.Lang.Object>();
        private IOnClickListener _clickListener;
        private IOnLongClickListener _longClickListener;
        private IOnTouchListener _touchListener;
        private IOnFocusChangeListener _focusListener;
        private IOnKeyListener _keyListener;
        private ViewGroup.LayoutParams _layoutParameters;
        private ViewPropertyAnimator _animator;
        private ViewTreeObserver _viewTreeObserver;
        private bool _hasFocus;
        private bool _attached;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
            ApplyAttributes(attrs);
        }

        /// <summary>
        /// The style arguments are ignored in this stub, so only the attributes in attrs take
        /// effect. Android also applies defaults from defStyleAttr and the theme.
        /// </summary>
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs)
        {
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Context Context { get; private set; }

        public Resources Resources => Context?.Resources ?? Resources.System;

        public virtual int Id { get; set; } = NoId;

        public Java.Lang.Object Tag { get; set; }

        public virtual ViewStates Visibility
        {
            get => _visibility;
            set
            {
                if (_visibility == value)
                    return;
                _visibility = value;
                OnVisibilityChanged(this, value);
            }
        }

        public bool IsShown
        {
            get
            {
                for (var view = this; view != null; view = view.Parent as View)
                {
                    if (view.Visibility != ViewStates.Visible)
                        return false;
                }
                return true;
            }
        }

        public virtual bool Enabled { get; set; } = true;

        public bool Clickable { get; set; }

        public bool LongClickable { get; set; }

        public bool Focusable { get; set; }

        public virtual bool Selected { get; set; }

        public virtual bool Activated { get; set; }

        public bool Hovered { get; set; }

        public float Alpha { get; set; } = 1f;

        public float Elevation { get; set; }

        public float TranslationX { get; set; }

        public float TranslationY { get; set; }

        public float ScaleX { get; set; } = 1f;

        public float ScaleY { get; set; } = 1f;

        public float Rotation { get; set; }

        public float GetX() => Left + TranslationX;

        public float GetY() => Top + TranslationY;

        public void SetX(float x) => TranslationX = x - Left;

        public void SetY(float y) => TranslationY = y - Top;

        public bool ClipToOutline { get; set; }

        protected virtual float TopFadingEdgeStrength => 0f;

        public WindowInsets RootWindowInsets => _attached ? new WindowInsets() : null;

        public static Android.Util.Property ScaleXs { get; } = new FloatViewProperty("scaleX", v => v.ScaleX, (v, x) => v.ScaleX = x);

        public static Android.Util.Property ScaleYs { get; } = new FloatViewProperty("scaleY", v => v.ScaleY, (v, x) => v.ScaleY = x);

        private sealed class FloatViewProperty : Android.Util.Property
        {
            private readonly Func<View, float> _get;
            private readonly Action<View, float> _set;

            public FloatViewProperty(string name, Func<View, float> get, Action<View, float> set) : base(name)
            {
                _get = get;
                _set = set;
            }

            public override Java.Lang.Object Get(Java.Lang.Object @object) => new Java.Lang.Float(_get((View)@object));

            public override void Set(Java.Lang.Object @object, Java.Lang.Object value) => _set((View)@object, ((Java.Lang.Float)value).Value);
        }

        public ViewOutlineProvider OutlineProvider { get; set; }

        public Drawable Background { get; set; }

        public ColorStateList BackgroundTintList { get; set; }

        public Drawable Foreground { get; set; }

        public string ContentDescription { get; set; }

        public int MinimumHeight { get; set; }

        public int MinimumWidth { get; set; }

        public bool IsInEditMode => false;

        /// <summary>
        /// This stub always gives false, even when attached. Android reports true for a view in a
        /// hardware-accelerated window.
        /// </summary>
        public bool IsHardwareAccelerated => false;

        public bool IsAttachedToWindow => _attached;

        public bool NestedScrollingEnabled { get; set; }

        public bool VerticalScrollBarEnabled { get; set; } = true;

        public bool HorizontalScrollBarEnabled { get; set; } = true;

        public OverScrollMode OverScrollMode { get; set; }

        public StatusBarVisibility SystemUiVisibility { get; set; }

        public ImportantForAccessibility ImportantForAccessibility { get; set; }

        public LayerType LayerType { get; private set; }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        public int Width => Right - Left;

        public int Height => Bottom - Top;

        public int MeasuredWidth { get; private set; }

        public int MeasuredHeight { get; private set; }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        /// <summary>
        /// This stub always gives the left padding, whatever the layout direction. Android swaps
        /// start and end for right-to-left layouts.
        /// </summary>
        public int PaddingStart => PaddingLeft;

        public int PaddingEnd => PaddingRight;

        public int ScrollX { get; set; }

        public int ScrollY { get; set; }

        public IViewParent Parent { get; internal set; }

        public View RootView
        {
            get
            {
                var view = this;
                while (view.Parent is View parent)
                    view = parent;
                return view;
            }
        }

        /// <summary>
        /// This stub makes a new Binder on each call, so two reads never compare equal. Android
        /// returns the window's single token.
        /// </summary>
        public IBinder WindowToken => _attached ? new Binder() : null;

        public ViewTreeObserver ViewTreeObserver => _viewTreeObserver ??= new ViewTreeObserver();

        /// <summary>
        /// This stub makes a new Handler on the main looper on every call, attached or not. Android
        /// returns null while the view is not attached.
        /// </summary>
        public Handler Handler => new Handler(Looper.MainLooper);

        public virtual ViewGroup.LayoutParams LayoutParameters
        {
            get => _layoutParameters;
            set
            {
                _layoutParameters = value;
                RequestLayout();
            }
        }

        /// <summary>
        /// This stub is true only when this view itself has focus. Android's hasFocus is also true
        /// when a descendant holds it.
        /// </summary>
        public bool HasFocus => _hasFocus;

        public bool IsFocused => _hasFocus;

        public bool HasOnClickListeners => _clickListener != null || Click != null;

        public event EventHandler Click;

        public event EventHandler<LongClickEventArgs> LongClick;

        public event EventHandler<TouchEventArgs> Touch;

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public event EventHandler<KeyEventArgs> KeyPress;

        public event EventHandler<LayoutChangeEventArgs> LayoutChange;

        public event EventHandler<ScrollChangeEventArgs> ScrollChange;

        public event EventHandler<ViewAttachedToWindowEventArgs> ViewAttachedToWindow;

        public event EventHandler<ViewDetachedFromWindowEventArgs> ViewDetachedFromWindow;

        public void SetOnClickListener(IOnClickListener listener)
        {
            _clickListener = listener;
            Clickable = true;
        }

        /// <summary>
        /// Unlike Android, this does not make the view long-clickable.
        /// </summary>
        public void SetOnLongClickListener(IOnLongClickListener listener) => _longClickListener = listener;

        public void SetOnTouchListener(IOnTouchListener listener) => _touchListener = listener;

        public void SetOnFocusChangeListener(IOnFocusChangeListener listener) => _focusListener = listener;

        public void SetOnKeyListener(IOnKeyListener listener) => _keyListener = listener;

        /// <summary>
        /// Each call adds another handler and none is ever removed, so earlier listeners keep
        /// firing. Android keeps only the last listener set.
        /// </summary>
        public void SetOnScrollChangeListener(IOnScrollChangeListener listener) => ScrollChange += (s, e) => listener.OnScrollChange(this, e.ScrollX, e.ScrollY, e.OldScrollX, e.OldScrollY);

        /// <summary>Raises Click (and the click listener), as a tap does.</summary>
        public virtual bool PerformClick()
        {
            // This stub returns false for a disabled view without calling anything. Android's
            // performClick does not check Enabled; only its touch handling does.
            if (!Enabled)
                return false;
            var handled = _clickListener != null || Click != null;
            _clickListener?.OnClick(this);
            Click?.Invoke(this, EventArgs.Empty);
            return handled;
        }

        public bool CallOnClick()
        {
            var handled = _clickListener != null || Click != null;
            _clickListener?.OnClick(this);
            Click?.Invoke(this, EventArgs.Empty);
            return handled;
        }

        /// <summary>Raises LongClick (and the long-click listener), as a long press does.</summary>
        public virtual bool PerformLongClick()
        {
            var handled = _longClickListener?.OnLongClick(this) ?? false;
            var args = new LongClickEventArgs(handled);
            LongClick?.Invoke(this, args);
            return args.Handled;
        }

        /// <summary>Stand-in-only: delivers a touch event (touch listener, Touch, then OnTouchEvent).</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (_touchListener != null && _touchListener.OnTouch(this, e))
                return true;
            if (Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled)
                    return true;
            }
            return OnTouchEvent(e);
        }

        /// <summary>Whether the view is this one or one of its descendants.</summary>
        internal bool Holds(View view)
        {
            for (; view != null; view = view.Parent as View)
            {
                if (view == this)
                    return true;
            }
            return false;
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Up && Focusable && Enabled)
                RequestFocus();
            if (e.Action == MotionEventActions.Up && (Clickable || HasOnClickListeners))
                return PerformClick();
            return false;
        }

        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            if (_keyListener != null && _keyListener.OnKey(this, e.KeyCode, e))
                return true;
            if (KeyPress != null)
            {
                var args = new KeyEventArgs(true, e.KeyCode, e);
                KeyPress(this, args);
                return args.Handled;
            }
            return false;
        }

        public virtual bool RequestFocus() => RequestFocus(FocusSearchDirection.Down);

        public virtual bool RequestFocus(FocusSearchDirection direction, Rect previouslyFocusedRect) => RequestFocus(direction);

        /// <summary>
        /// In this stub any view takes focus, whether or not it is focusable or visible. Android
        /// returns false for a view that cannot take focus.
        /// </summary>
        public virtual bool RequestFocus(FocusSearchDirection direction)
        {
            if (_hasFocus)
                return true;
            var root = RootView;
            if (root != this)
                root.FindFocus()?.ClearFocus();
            SetFocused(true);
            return true;
        }

        public virtual void ClearFocus()
        {
            if (_hasFocus)
                SetFocused(false);
        }

        public View FindFocus()
        {
            if (_hasFocus)
                return this;
            if (this is ViewGroup group)
            {
                foreach (var child in group.Children)
                {
                    var focused = child.FindFocus();
                    if (focused != null)
                        return focused;
                }
            }
            return null;
        }

        private void SetFocused(bool focused)
        {
            _hasFocus = focused;
            OnFocusChanged(focused, FocusSearchDirection.Down, null);
            _focusListener?.OnFocusChange(this, focused);
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true, focused));
        }

        protected virtual void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Rect previouslyFocusedRect)
        {
        }

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public View FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        public T FindViewWithTag<T>(Java.Lang.Object tag) where T : View => FindViewWithTag(tag) as T;

        public View FindViewWithTag(Java.Lang.Object tag) => FindViewWithTagTraversal(tag);

        internal virtual View FindViewWithTagTraversal(Java.Lang.Object tag) => Equals(Tag, tag) ? this : null;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : new ResourceDrawable(resid);

        public void SetBackgroundDrawable(Drawable background) => Background = background;

        public void SetLayerType(LayerType layerType, Paint paint) => LayerType = layerType;

        /// <summary>
        /// This stub drops the flag. Android records it to skip drawing.
        /// </summary>
        public void SetWillNotDraw(bool willNotDraw)
        {
        }

        public void SetMinimumHeight(int minHeight) => MinimumHeight = minHeight;

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(GetDefaultSize(MinimumWidth, widthMeasureSpec), GetDefaultSize(MinimumHeight, heightMeasureSpec));
        }

        public static int GetDefaultSize(int size, int measureSpec)
        {
            var mode = MeasureSpec.GetMode(measureSpec);
            return mode == MeasureSpecMode.Unspecified ? size : MeasureSpec.GetSize(measureSpec);
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        public void Layout(int l, int t, int r, int b)
        {
            var changed = l != Left || t != Top || r != Right || b != Bottom;
            var (oldLeft, oldTop, oldRight, oldBottom) = (Left, Top, Right, Bottom);
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            if (changed)
                OnSizeChanged(r - l, b - t, oldRight - oldLeft, oldBottom - oldTop);
            OnLayout(changed, l, t, r, b);
            if (changed)
                LayoutChange?.Invoke(this, new LayoutChangeEventArgs(l, t, r, b, oldLeft, oldTop, oldRight, oldBottom));
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        /// <summary>
        /// This stub does nothing here, so no layout pass follows and a caller must call Measure
        /// and Layout itself. On Android this schedules a layout pass.
        /// </summary>
        public virtual void RequestLayout()
        {
        }

        /// <summary>
        /// This stub does nothing here, and OnDraw is reached only through Draw. Android schedules
        /// a redraw.
        /// </summary>
        public void Invalidate()
        {
        }

        public void PostInvalidate()
        {
        }

        public void Draw(Canvas canvas) => OnDraw(canvas);

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        public bool Post(Action action)
        {
            Looper.MainLooper.Post(action, 0, this);
            return true;
        }

        public bool Post(Java.Lang.IRunnable action)
        {
            Looper.MainLooper.Post(action.Run, 0, action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Looper.MainLooper.Post(action, delayMillis, this);
            return true;
        }

        public bool PostDelayed(Java.Lang.IRunnable action, long delayMillis)
        {
            Looper.MainLooper.Post(action.Run, delayMillis, action);
            return true;
        }

        public ViewPropertyAnimator Animate() => _animator ??= new ViewPropertyAnimator(this);

        public void StartAnimation(Animations.Animation animation) => animation?.RunOn(this);

        /// <summary>
        /// In this stub a running animation is left as it is. Android cancels it.
        /// </summary>
        public void ClearAnimation()
        {
        }

        public Animations.Animation Animation { get; set; }

        public void BringToFront()
        {
            if (Parent is ViewGroup group)
                group.MoveToFront(this);
        }

        /// <summary>
        /// This stub gives the same result as the window location. Android adds the window's offset
        /// on the screen.
        /// </summary>
        public void GetLocationOnScreen(int[] outLocation) => GetLocationInWindow(outLocation);

        public void GetLocationInWindow(int[] outLocation)
        {
            int x = 0, y = 0;
            for (var view = this; view != null; view = view.Parent as View)
            {
                x += view.Left - view.ScrollX;
                y += view.Top - view.ScrollY;
            }
            outLocation[0] = x;
            outLocation[1] = y;
        }

        public bool GetGlobalVisibleRect(Rect r)
        {
            var location = new int[2];
            GetLocationOnScreen(location);
            r.Set(location[0], location[1], location[0] + Width, location[1] + Height);
            return IsShown && Width > 0 && Height > 0;
        }

        /// <summary>
        /// This stub gives the whole display size. Android leaves out the areas covered by system
        /// bars such as the status bar.
        /// </summary>
        public void GetWindowVisibleDisplayFrame(Rect outRect)
        {
            var metrics = Resources.DisplayMetrics;
            outRect.Set(0, 0, metrics.WidthPixels, metrics.HeightPixels);
        }

        public void ScrollTo(int x, int y)
        {
            if (x == ScrollX && y == ScrollY)
                return;
            var (oldX, oldY) = (ScrollX, ScrollY);
            ScrollX = x;
            ScrollY = y;
            OnScrollChanged(x, y, oldX, oldY);
            ScrollChange?.Invoke(this, new ScrollChangeEventArgs(this, x, y, oldX, oldY));
        }

        public void ScrollBy(int x, int y) => ScrollTo(ScrollX + x, ScrollY + y);

        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
        }

        public virtual bool CanScrollVertically(int direction) => false;

        public virtual bool CanScrollHorizontally(int direction) => false;

        public void CancelPendingInputEvents()
        {
        }

        protected virtual void OnAttachedToWindow()
        {
        }

        protected virtual void OnDetachedFromWindow()
        {
        }

        protected virtual void OnVisibilityChanged(View changedView, ViewStates visibility)
        {
        }

        protected virtual void OnFinishInflate()
        {
        }

        internal void FinishInflate() => OnFinishInflate();

        /// <summary>Attaching to / detaching from an activity's window (through the root view).</summary>
        internal virtual void DispatchAttached(bool attached)
        {
            if (_attached == attached)
                return;
            _attached = attached;
            if (attached)
            {
                OnAttachedToWindow();
                ViewAttachedToWindow?.Invoke(this, new ViewAttachedToWindowEventArgs(this));
            }
            else
            {
                OnDetachedFromWindow();
                ViewDetachedFromWindow?.Invoke(this, new ViewDetachedFromWindowEventArgs(this));
            }
        }

        public static View Inflate(Context context, int resource, ViewGroup root) =>
            LayoutInflater.From(context).Inflate(resource, root);

        /// <summary>The layout attributes every view takes: id, visibility, enabled, alpha, tag, padding.</summary>
        private void ApplyAttributes(IAttributeSet attrs)
        {
            if (attrs == null)
                return;
            var id = ResourceTable.ResolveReference(attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "id"));
            if (id != 0)
                Id = id;
            switch (attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "visibility"))
            {
                case "gone":
                    _visibility = ViewStates.Gone;
                    break;
                case "invisible":
                    _visibility = ViewStates.Invisible;
                    break;
            }
            if (attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "enabled") == "false")
                Enabled = false;
            if (float.TryParse(attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "alpha"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var alpha))
                Alpha = alpha;
            var tag = attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "tag");
            if (tag != null)
                Tag = tag;
            var contentDescription = attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "contentDescription");
            if (contentDescription != null)
                ContentDescription = LayoutInflater.ResolveText(contentDescription);
            if (attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "clickable") == "true")
                Clickable = true;
            var background = ResourceTable.ResolveReference(attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "background"));
            if (background != 0)
                Background = (Drawable)GradientDrawable.FromShape(background, Resources.DisplayMetrics) ?? new ResourceDrawable(background);
        }
    }
}
