/*
 * A linear layout manager that sets every child's width and height from CellSizeFunc and switches
 * scrolling with a single flag that ignores orientation.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Lanmerio.Android.Base
{
	public sealed class CustomSizeLinearLayoutManager : LinearLayoutManager
	{
		public CustomSizeLinearLayoutManager(Context context) : base(context)
		{
		}

		public CustomSizeLinearLayoutManager(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(
			javaReference, transfer)
		{
		}

		public CustomSizeLinearLayoutManager(Context context, int orientation, bool reverseLayout) : base(context,
			orientation, reverseLayout)
		{
		}

		public CustomSizeLinearLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(
			context, attrs, defStyleAttr, defStyleRes)
		{
		}

		public Func<RecyclerView.LayoutParams> CellSizeFunc { get; set; }

		/// <summary>
		/// Always accepts the params, but first overwrites their width and height with the
		/// function's result; margins are left as they were, and with no function nothing changes.
		/// </summary>
		public override bool CheckLayoutParams(RecyclerView.LayoutParams lp)
		{
			if (CellSizeFunc != null) {
				var layoutParams = CellSizeFunc();
				lp.Width = layoutParams.Width;
				lp.Height = layoutParams.Height;
			}
			return true;
		}

		public override bool CanScrollHorizontally()
		{
			// Both directions return the same flag, so a vertical manager also reports horizontal
			// scrolling while enabled.
			return ScrollingEnabled;
		}

		public override bool CanScrollVertically()
		{
			return ScrollingEnabled;
		}

		public bool ScrollingEnabled { get; set; } = true;
	}
}
