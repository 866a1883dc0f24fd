// Stand-in for the Android host (Mono.Android): the layout containers (FrameLayout, LinearLayout,
// RelativeLayout, the scroll views, RadioGroup) and their layout params, read from the layout's
// layout_* attributes.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    [Register("android/widget/FrameLayout")]
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

        [Register("android/widget/FrameLayout$LayoutParams")]
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) => Gravity = gravity;

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            /// <summary>
            /// When layout_gravity is absent, this stub sets Gravity to NoGravity. Android keeps
            /// the unspecified -1 default in that case.
            /// </summary>
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) => Gravity = LinearLayout.ParseGravity(attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "layout_gravity"));

            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }
    }

    [Register("android/widget/LinearLayout")]
    public class LinearLayout : ViewGroup
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "orientation") == "vertical")
                Orientation = Orientation.Vertical;
            Gravity = ParseGravity(attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "gravity"));
        }

        /// <summary>
        /// Both style arguments are ignored here, unlike Android, which applies those styles.
        /// </summary>
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs)
        {
        }

        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Orientation Orientation { get; set; } = Orientation.Horizontal;

        public GravityFlags Gravity { get; set; }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() =>
            Orientation == Orientation.Horizontal
                ? new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
                : new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

        internal static GravityFlags ParseGravity(string value)
        {
            if (string.IsNullOrEmpty(value))
                return GravityFlags.NoGravity;
            var result = GravityFlags.NoGravity;
            foreach (var part in value.Split('|'))
            {
                switch (part.Trim())
                {
                    case "center": result |= GravityFlags.Center; break;
                    case "center_horizontal": result |= GravityFlags.CenterHorizontal; break;
                    case "center_vertical": result |= GravityFlags.CenterVertical; break;
                    case "top": result |= GravityFlags.Top; break;
                    case "bottom": result |= GravityFlags.Bottom; break;
                    case "left": result |= GravityFlags.Left; break;
                    case "right": result |= GravityFlags.Right; break;
                    case "start": result |= GravityFlags.Start; break;
                    case "end": result |= GravityFlags.End; break;
                    case "fill": result |= GravityFlags.Fill; break;
                }
            }
            return result;
        }

        [Register("android/widget/LinearLayout$LayoutParams")]
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height) => Weight = weight;

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                // When layout_gravity is absent, this stub sets Gravity to NoGravity. Android
                // keeps the unspecified -1 default in that case.
                Gravity = ParseGravity(attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "layout_gravity"));
                if (float.TryParse(attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "layout_weight"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var weight))
                    Weight = weight;
            }

            public float Weight { get; set; }

            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }
    }

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    [Register("android/widget/RelativeLayout")]
    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        [Register("android/widget/RelativeLayout$LayoutParams")]
        public new class LayoutParams : MarginLayoutParams
        {
            private readonly Dictionary<LayoutRules, int> _rules = new Dictionary<LayoutRules, int>();

            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            /// <summary>
            /// Unlike Android, this stub reads none of the rule attributes, such as layout_below or
            /// layout_alignParentTop. Rules are set only through AddRule.
            /// </summary>
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
            }

            public void AddRule(LayoutRules verb) => _rules[verb] = -1;

            public void AddRule(LayoutRules verb, int subject) => _rules[verb] = subject;
        }
    }

    public enum LayoutRules
    {
        LeftOf = 0,
        RightOf = 1,
        Above = 2,
        Below = 3,
        AlignBaseline = 4,
        AlignLeft = 5,
        AlignTop = 6,
        AlignRight = 7,
        AlignBottom = 8,
        AlignParentLeft = 9,
        AlignParentTop = 10,
        AlignParentRight = 11,
        AlignParentBottom = 12,
        CenterInParent = 13,
        CenterHorizontal = 14,
        CenterVertical = 15,
        StartOf = 16,
        EndOf = 17,
        AlignStart = 18,
        AlignEnd = 19,
        AlignParentStart = 20,
        AlignParentEnd = 21,
    }

    [Register("android/widget/ScrollView")]
    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// This stub jumps to the position at once, without the animation Android's smooth scroll
        /// gives.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);

        public bool FullScroll(FocusSearchDirection direction)
        {
            // This stub moves no focus to the top or bottom child as Android does, and it always
            // returns true.
            ScrollTo(ScrollX, direction == FocusSearchDirection.Up ? 0 : int.MaxValue / 2);
            return true;
        }

        /// <summary>
        /// This stub has an empty body, so no fling happens here, unlike Android.
        /// </summary>
        public void Fling(int velocityY)
        {
        }
    }

    [Register("android/widget/HorizontalScrollView")]
    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected HorizontalScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// This stub jumps to the position at once, without the animation Android's smooth scroll
        /// gives.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
    }

    [Register("android/widget/RadioGroup")]
    public class RadioGroup : LinearLayout
    {
        private int _checkedId = -1;

        public RadioGroup(Context context) : base(context)
        {
        }

        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public void Check(int id)
        {
            if (_checkedId == id)
                return;
            _checkedId = id;
            for (var i = 0; i < ChildCount; i++)
            {
                if (GetChildAt(i) is RadioButton button)
                    button.Checked = button.Id == id;
            }
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }

        public override void OnViewAdded(View child)
        {
            base.OnViewAdded(child);
            if (child is RadioButton button)
            {
                if (button.Checked)
                    _checkedId = button.Id;
                button.CheckedChange += (s, e) =>
                {
                    if (e.IsChecked)
                        Check(button.Id);
                };
            }
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId) => CheckedId = checkedId;

            public int CheckedId { get; }
        }
    }
}
