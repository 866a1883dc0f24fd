/*
 * A linear layout manager whose scrolling in both directions is gated by IsScrollable on top of
 * the base orientation check, with a fixed Java name given by Register.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Lanmerio.Android.Base
{
	[Register("Lanmerio.Android.Base.CustomLinearLayoutManager")]
	public sealed class CustomLinearLayoutManager : LinearLayoutManager
	{
		public CustomLinearLayoutManager(Context context) : base(context)
		{
		}

		/// <summary>
		/// Used by the runtime to wrap an existing Java instance.
		/// </summary>
		public CustomLinearLayoutManager(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(
			javaReference, transfer)
		{
		}

		public CustomLinearLayoutManager(Context context, int orientation, bool reverseLayout) : base(context,
			orientation, reverseLayout)
		{
		}

		public CustomLinearLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(
			context, attrs, defStyleAttr, defStyleRes)
		{
		}

		/// <summary>
		/// Defaults to false, so a new instance does not scroll until this is set to true.
		/// </summary>
		public bool IsScrollable { get; set; }

		public override bool CanScrollHorizontally()
		{
			return IsScrollable && base.CanScrollHorizontally();
		}

		public override bool CanScrollVertically()
		{
			return IsScrollable && base.CanScrollVertically();
		}
	}
}
