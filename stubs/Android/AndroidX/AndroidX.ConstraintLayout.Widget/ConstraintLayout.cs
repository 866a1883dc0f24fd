// Stand-in for the Android host (AndroidX ConstraintLayout: androidx.constraintlayout.widget): the layout,
// its layout params, Group, Guideline and ConstraintSet. There is no screen to lay out: the params keep
// their constraints, a Group shows and hides the views it references, and a ConstraintSet copies, changes
// and applies constraints to a layout's children.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.ConstraintLayout.Widget
{
    /// <summary>
    /// Holds constraints without laying anything out. Inflated children get LayoutParams read from
    /// app: attributes, and helpers are given their container as they are added. A ConstraintSet
    /// keyed by view id copies those params, edits its copies and writes them back onto children
    /// with matching ids.
    /// </summary>
    [Register("androidx/constraintlayout/widget/ConstraintLayout")]
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context)
        {
        }

        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ConstraintLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public ConstraintLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected ConstraintLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        public override void OnViewAdded(View child)
        {
            base.OnViewAdded(child);
            if (child is ConstraintHelper helper)
                helper.Container = this;
        }

        /// <summary>A Group's visibility follows to its referenced views once the layout is complete.</summary>
        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            for (var i = 0; i < ChildCount; i++)
                (GetChildAt(i) as Group)?.ApplyVisibility();
        }

        [Register("androidx/constraintlayout/widget/ConstraintLayout$LayoutParams")]
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public const int ParentId = 0;
            public const int Unset = -1;
            public const int MatchConstraint = 0;

            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
                if (source is LayoutParams other)
                {
                    StartToStart = other.StartToStart;
                    StartToEnd = other.StartToEnd;
                    EndToEnd = other.EndToEnd;
                    EndToStart = other.EndToStart;
                    TopToTop = other.TopToTop;
                    TopToBottom = other.TopToBottom;
                    BottomToBottom = other.BottomToBottom;
                    BottomToTop = other.BottomToTop;
                    VerticalBias = other.VerticalBias;
                    HorizontalBias = other.HorizontalBias;
                    MatchConstraintMaxWidth = other.MatchConstraintMaxWidth;
                }
            }

            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                // A left or right attribute is read only when the matching start or end one is
                // absent, and it lands in the same start or end field, unlike ConstraintLayout,
                // which keeps left/right and start/end constraints apart.
                StartToStart = Anchor(attrs, "layout_constraintStart_toStartOf", "layout_constraintLeft_toLeftOf");
                StartToEnd = Anchor(attrs, "layout_constraintStart_toEndOf", "layout_constraintLeft_toRightOf");
                EndToEnd = Anchor(attrs, "layout_constraintEnd_toEndOf", "layout_constraintRight_toRightOf");
                EndToStart = Anchor(attrs, "layout_constraintEnd_toStartOf", "layout_constraintRight_toLeftOf");
                TopToTop = Anchor(attrs, "layout_constraintTop_toTopOf", null);
                TopToBottom = Anchor(attrs, "layout_constraintTop_toBottomOf", null);
                BottomToBottom = Anchor(attrs, "layout_constraintBottom_toBottomOf", null);
                BottomToTop = Anchor(attrs, "layout_constraintBottom_toTopOf", null);
                VerticalBias = Bias(attrs, "layout_constraintVertical_bias");
                HorizontalBias = Bias(attrs, "layout_constraintHorizontal_bias");
            }

            private const string AppNamespace = "http://schemas.android.com/apk/res-auto";

            private static int Anchor(IAttributeSet attrs, string name, string alias)
            {
                var value = attrs?.GetAttributeValue(AppNamespace, name) ?? (alias == null ? null : attrs?.GetAttributeValue(AppNamespace, alias));
                if (value == null)
                    return Unset;
                if (value == "parent")
                    return ParentId;
                return Android.Content.Res.ResourceTable.ResolveReference(value);
            }

            private static float Bias(IAttributeSet attrs, string name) =>
                float.TryParse(attrs?.GetAttributeValue(AppNamespace, name), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var bias) ? bias : 0.5f;

            public int StartToStart { get; set; } = Unset;

            public int StartToEnd { get; set; } = Unset;

            public int EndToEnd { get; set; } = Unset;

            public int EndToStart { get; set; } = Unset;

            public int TopToTop { get; set; } = Unset;

            public int TopToBottom { get; set; } = Unset;

            public int BottomToBottom { get; set; } = Unset;

            public int BottomToTop { get; set; } = Unset;

            public float VerticalBias { get; set; } = 0.5f;

            public float HorizontalBias { get; set; } = 0.5f;

            public int MatchConstraintMaxWidth { get; set; }
        }
    }

    /// <summary>A helper view that references other views of its ConstraintLayout by id (app:constraint_referenced_ids).</summary>
    [Register("androidx/constraintlayout/widget/ConstraintHelper")]
    public abstract class ConstraintHelper : View
    {
        private readonly List<int> _referencedIds = new List<int>();

        protected ConstraintHelper(Context context) : base(context)
        {
        }

        protected ConstraintHelper(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var ids = attrs?.GetAttributeValue("http://schemas.android.com/apk/res-auto", "constraint_referenced_ids");
            if (ids == null)
                return;
            foreach (var name in ids.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var id = Android.Content.Res.ResourceTable.ResolveReference("@id/" + name);
                if (id != 0)
                    _referencedIds.Add(id);
            }
        }

        protected ConstraintHelper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal ConstraintLayout Container { get; set; }

        internal IEnumerable<View> ReferencedViews()
        {
            if (Container == null)
                yield break;
            foreach (var id in _referencedIds)
            {
                var view = Container.FindViewById(id);
                if (view != null)
                    yield return view;
            }
        }
    }

    /// <summary>Shows or hides the views it references as its own visibility changes.</summary>
    [Register("androidx/constraintlayout/widget/Group")]
    public class Group : ConstraintHelper
    {
        public Group(Context context) : base(context)
        {
        }

        public Group(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected Group(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override ViewStates Visibility
        {
            get => base.Visibility;
            set
            {
                base.Visibility = value;
                ApplyVisibility();
            }
        }

        internal void ApplyVisibility()
        {
            foreach (var view in ReferencedViews())
                view.Visibility = base.Visibility;
        }
    }

    /// <summary>An invisible anchor line for constraints.</summary>
    [Register("androidx/constraintlayout/widget/Guideline")]
    public class Guideline : View
    {
        public Guideline(Context context) : base(context)
        {
        }

        public Guideline(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected Guideline(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    /// <summary>
    /// A set of constraints: Clone copies those of a layout's children, Connect and SetVerticalBias change
    /// them, ApplyTo writes them back into the children's layout params.
    /// </summary>
    [Register("androidx/constraintlayout/widget/ConstraintSet")]
    public class ConstraintSet : Java.Lang.Object
    {
        public const int Left = 1;
        public const int Right = 2;
        public const int Top = 3;
        public const int Bottom = 4;
        public const int Baseline = 5;
        public const int Start = 6;
        public const int End = 7;

        private readonly Dictionary<int, ConstraintLayout.LayoutParams> _constraints = new Dictionary<int, ConstraintLayout.LayoutParams>();

        public void Clone(ConstraintLayout constraintLayout)
        {
            _constraints.Clear();
            for (var i = 0; i < constraintLayout.ChildCount; i++)
            {
                var child = constraintLayout.GetChildAt(i);
                if (child.Id != View.NoId && child.LayoutParameters is ConstraintLayout.LayoutParams layoutParams)
                    _constraints[child.Id] = new ConstraintLayout.LayoutParams(layoutParams);
            }
        }

        public void Connect(int startId, int startSide, int endId, int endSide)
        {
            var constraint = Get(startId);
            switch (startSide)
            {
                // Left and Start write the same fields, as do Right and End below, unlike
                // ConstraintSet, which keeps them apart; a Start side connected to a Right side,
                // for example, sets StartToEnd and clears StartToStart.
                case Left:
                case Start:
                    constraint.StartToStart = endSide == Left || endSide == Start ? endId : ConstraintLayout.LayoutParams.Unset;
                    constraint.StartToEnd = endSide == Right || endSide == End ? endId : ConstraintLayout.LayoutParams.Unset;
                    break;
                case Right:
                case End:
                    constraint.EndToEnd = endSide == Right || endSide == End ? endId : ConstraintLayout.LayoutParams.Unset;
                    constraint.EndToStart = endSide == Left || endSide == Start ? endId : ConstraintLayout.LayoutParams.Unset;
                    break;
                case Top:
                    constraint.TopToTop = endSide == Top ? endId : ConstraintLayout.LayoutParams.Unset;
                    constraint.TopToBottom = endSide == Bottom ? endId : ConstraintLayout.LayoutParams.Unset;
                    break;
                case Bottom:
                    constraint.BottomToBottom = endSide == Bottom ? endId : ConstraintLayout.LayoutParams.Unset;
                    constraint.BottomToTop = endSide == Top ? endId : ConstraintLayout.LayoutParams.Unset;
                    break;
                // Baseline and any unknown side throw here, unlike ConstraintSet, which also
                // accepts baseline connections.
                default:
                    throw new ArgumentException("Unknown constraint side " + startSide);
            }
        }

        public void SetVerticalBias(int viewId, float bias) => Get(viewId).VerticalBias = bias;

        /// <summary>
        /// Only the eight anchors and the two biases are written back, unlike ConstraintSet, which
        /// also applies sizes, margins and visibility; children whose id is not in the set are
        /// skipped.
        /// </summary>
        public void ApplyTo(ConstraintLayout constraintLayout)
        {
            for (var i = 0; i < constraintLayout.ChildCount; i++)
            {
                var child = constraintLayout.GetChildAt(i);
                if (!_constraints.TryGetValue(child.Id, out var constraint))
                    continue;
                var layoutParams = child.LayoutParameters as ConstraintLayout.LayoutParams ?? new ConstraintLayout.LayoutParams(constraint);
                layoutParams.StartToStart = constraint.StartToStart;
                layoutParams.StartToEnd = constraint.StartToEnd;
                layoutParams.EndToEnd = constraint.EndToEnd;
                layoutParams.EndToStart = constraint.EndToStart;
                layoutParams.TopToTop = constraint.TopToTop;
                layoutParams.TopToBottom = constraint.TopToBottom;
                layoutParams.BottomToBottom = constraint.BottomToBottom;
                layoutParams.BottomToTop = constraint.BottomToTop;
                layoutParams.VerticalBias = constraint.VerticalBias;
                layoutParams.HorizontalBias = constraint.HorizontalBias;
                child.LayoutParameters = layoutParams;
            }
        }

        private ConstraintLayout.LayoutParams Get(int viewId)
        {
            if (!_constraints.TryGetValue(viewId, out var constraint))
                _constraints[viewId] = constraint = new ConstraintLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            return constraint;
        }
    }
}
