// Stand-in for the Android host (Mono.Android): android.view.ViewGroup, a view holding child views, and its
// layout params. Adding a child sets its parent and, when the group is in an activity's window, attaches it.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    [Register("android/view/ViewGroup")]
    public abstract class ViewGroup : View, IViewParent, IViewManager
    {
        private readonly List<View> _children = new List<View>();

        protected ViewGroup(Context context) : base(context)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal IReadOnlyList<View> Children => _children;

        public int ChildCount => _children.Count;

        public bool ClipChildren { get; set; } = true;

        public virtual bool ClipToPadding { get; set; } = true;

        /// <summary>
        /// In this stub this defaults to 0, which is none of the enum values. Android's ViewGroup
        /// starts at BeforeDescendants.
        /// </summary>
        public DescendantFocusability DescendantFocusability { get; set; }

        public Android.Animation.LayoutTransition LayoutTransition { get; set; }

        public event EventHandler<ChildViewAddedEventArgs> ChildViewAdded;

        public event EventHandler<ChildViewRemovedEventArgs> ChildViewRemoved;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public int IndexOfChild(View child) => _children.IndexOf(child);

        public void SetClipChildren(bool clipChildren) => ClipChildren = clipChildren;

        public void SetClipToPadding(bool clipToPadding) => ClipToPadding = clipToPadding;

        public virtual void AddView(View child) => AddView(child, -1);

        public virtual void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());

        public virtual void AddView(View child, int width, int height) => AddView(child, -1, new LayoutParams(width, height));

        public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.LayoutParameters = @params;
            child.Parent = this;
            // In this stub an index past the end appends. Android appends only for a negative
            // index and throws an index-out-of-bounds exception for one past the count.
            if (index < 0 || index > _children.Count)
                _children.Add(child);
            else
                _children.Insert(index, child);
            OnViewAdded(child);
            ChildViewAdded?.Invoke(this, new ChildViewAddedEventArgs(this, child));
            if (IsAttachedToWindow)
                child.DispatchAttached(true);
        }

        public virtual void RemoveView(View view)
        {
            var index = _children.IndexOf(view);
            if (index >= 0)
                RemoveViewAt(index);
        }

        public virtual void RemoveViewAt(int index)
        {
            var child = _children[index];
            _children.RemoveAt(index);
            if (child.IsAttachedToWindow)
                child.DispatchAttached(false);
            child.Parent = null;
            OnViewRemoved(child);
            ChildViewRemoved?.Invoke(this, new ChildViewRemovedEventArgs(this, child));
        }

        public virtual void RemoveAllViews()
        {
            while (_children.Count > 0)
                RemoveViewAt(_children.Count - 1);
        }

        public void UpdateViewLayout(View view, LayoutParams @params) => view.LayoutParameters = @params;

        public virtual void OnViewAdded(View child)
        {
        }

        public virtual void OnViewRemoved(View child)
        {
        }

        internal void MoveToFront(View child)
        {
            if (_children.Remove(child))
                _children.Add(child);
        }

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        /// <summary>
        /// This stub always returns margin params. Android's ViewGroup base returns plain
        /// LayoutParams, and only subclasses that support margins return MarginLayoutParams.
        /// </summary>
        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new MarginLayoutParams(Context, attrs);

        protected virtual bool CheckLayoutParams(LayoutParams p) => p != null;

        public virtual bool OnInterceptTouchEvent(Android.Views.MotionEvent ev) => false;

        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
        }

        /// <summary>A touch goes to the child it falls on (the one holding MotionEvent.Target) unless this group
        /// intercepts it; what the child leaves unhandled, the group's own touch handling gets.</summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            var child = _children.Find(c => c.Visibility == ViewStates.Visible && c.Holds(e.Target));
            if (child != null && !OnInterceptTouchEvent(e) && child.DispatchTouchEvent(e))
                return true;
            return base.DispatchTouchEvent(e);
        }

        public virtual IViewParent InvalidateChildInParent(int[] location, Android.Graphics.Rect dirty) => Parent;

        public virtual void OnDescendantInvalidated(View child, View target)
        {
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in _children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        internal override View FindViewWithTagTraversal(Java.Lang.Object tag)
        {
            if (Equals(Tag, tag))
                return this;
            foreach (var child in _children)
            {
                var found = child.FindViewWithTagTraversal(tag);
                if (found != null)
                    return found;
            }
            return null;
        }

        internal override void DispatchAttached(bool attached)
        {
            base.DispatchAttached(attached);
            foreach (var child in _children.ToArray())
                child.DispatchAttached(attached);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
        }

        public class ChildViewAddedEventArgs : EventArgs
        {
            public ChildViewAddedEventArgs(View parent, View child)
            {
                Parent = parent;
                Child = child;
            }

            public View Parent { get; }

            public View Child { get; }
        }

        public class ChildViewRemovedEventArgs : EventArgs
        {
            public ChildViewRemovedEventArgs(View parent, View child)
            {
                Parent = parent;
                Child = child;
            }

            public View Parent { get; }

            public View Child { get; }
        }

        [Register("android/view/ViewGroup$LayoutParams")]
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source) : this(source.Width, source.Height)
            {
            }

            public LayoutParams(Context c, IAttributeSet attrs)
            {
                Width = Dimension(attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "layout_width"));
                Height = Dimension(attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "layout_height"));
            }

            public int Width { get; set; }

            public int Height { get; set; }

            internal static int Dimension(string value)
            {
                switch (value)
                {
                    // In this stub a missing width or height gives WrapContent. Android throws
                    // when layout_width or layout_height is absent.
                    case null:
                    case "wrap_content":
                        return WrapContent;
                    case "match_parent":
                    case "fill_parent":
                        return MatchParent;
                    default:
                        if (value.StartsWith("@dimen/", StringComparison.Ordinal))
                            value = Android.Content.Res.ResourceTable.GetValue("dimen", value.Substring("@dimen/".Length));
                        return (int)Math.Round(Android.Content.Res.Resources.ParseDimension(value, Android.Content.Res.Resources.System.DisplayMetrics));
                }
            }
        }

        [Register("android/view/ViewGroup$MarginLayoutParams")]
        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams margins)
                    SetMargins(margins.LeftMargin, margins.TopMargin, margins.RightMargin, margins.BottomMargin);
            }

            public MarginLayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                var all = attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "layout_margin");
                var margin = all != null ? Dimension(all) : 0;
                LeftMargin = Margin(attrs, "layout_marginLeft", "layout_marginStart", "layout_marginHorizontal", margin);
                RightMargin = Margin(attrs, "layout_marginRight", "layout_marginEnd", "layout_marginHorizontal", margin);
                TopMargin = Margin(attrs, "layout_marginTop", null, "layout_marginVertical", margin);
                BottomMargin = Margin(attrs, "layout_marginBottom", null, "layout_marginVertical", margin);
            }

            /// <summary>
            /// In this stub the side attribute wins, then its start or end form, then the
            /// horizontal or vertical one, then layout_margin. In Android, layout_margin overrides
            /// all of these when set, and layout_marginHorizontal or layout_marginVertical
            /// overrides the side attributes.
            /// </summary>
            private static int Margin(IAttributeSet attrs, string name, string relative, string axis, int fallback)
            {
                foreach (var attribute in new[] { name, relative, axis })
                {
                    var value = attribute == null ? null : attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, attribute);
                    if (value != null)
                        return Dimension(value);
                }
                return fallback;
            }

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }

            public int RightMargin { get; set; }

            public int BottomMargin { get; set; }

            /// <summary>
            /// This stub always uses the left margin. Android resolves start and end by layout
            /// direction.
            /// </summary>
            public int MarginStart
            {
                get => LeftMargin;
                set => LeftMargin = value;
            }

            public int MarginEnd
            {
                get => RightMargin;
                set => RightMargin = value;
            }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }

    [Register("android/view/ViewManager")]
    public interface IViewManager : IJavaObject
    {
        void AddView(View view, ViewGroup.LayoutParams @params);

        void RemoveView(View view);

        void UpdateViewLayout(View view, ViewGroup.LayoutParams @params);
    }

    public enum DescendantFocusability
    {
        BeforeDescendants = 131072,
        AfterDescendants = 262144,
        BlockDescendants = 393216,
    }
}
