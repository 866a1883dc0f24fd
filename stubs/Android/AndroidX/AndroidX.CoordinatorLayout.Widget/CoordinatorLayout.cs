// Stand-in for the Android host (AndroidX CoordinatorLayout: androidx.coordinatorlayout.widget): the layout
// and its layout params, which keep their gravity, margins and the child's Behavior (a bottom sheet's).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.CoordinatorLayout.Widget
{
    [Register("androidx/coordinatorlayout/widget/CoordinatorLayout")]
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context)
        {
        }

        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CoordinatorLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected CoordinatorLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        /// <summary>Plugs into a child's layout params to drive its interaction (a bottom sheet, a scrolling view).</summary>
        [Register("androidx/coordinatorlayout/widget/CoordinatorLayout$Behavior")]
        public abstract class Behavior : Java.Lang.Object
        {
            protected Behavior()
            {
            }

            protected Behavior(Context context, IAttributeSet attrs)
            {
            }

            protected Behavior(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }
        }

        [Register("androidx/coordinatorlayout/widget/CoordinatorLayout$LayoutParams")]
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                BehaviorName = attrs?.GetAttributeValue("http://schemas.android.com/apk/res-auto", "layout_behavior");
            }

            public int Gravity { get; set; }

            /// <summary>Stand-in-only: the class named by app:layout_behavior, created on first use.</summary>
            internal string BehaviorName { get; }

            public Behavior Behavior { get; set; }
        }
    }
}
