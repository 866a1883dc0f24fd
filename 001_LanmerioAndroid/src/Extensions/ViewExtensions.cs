/*
 * View helpers for visibility, screen position and sizing. Dp values go through Converter to
 * pixels before being applied as height, padding or corner radius.
 */
using System;
using Android.Graphics;
using Android.Views;
using Lanmerio.Android.Base;
using Lanmerio.Android.Providers;

namespace Lanmerio.Android.Extensions {
	public static class ViewExtensions {
		[Obsolete($"Better is direct using of .Visibility property and BoolToVisibilityExtensions.ToVisibility to convert bool")]
		public static void SetVisibility(this View view, bool isVisible) {
			if (view != null) {
				view.Visibility = isVisible ? ViewStates.Visible : ViewStates.Gone;
			}
		}
		
		/// <summary>
		/// GetGlobalVisibleRect gives the visible part of the view, and OffsetTo moves that
		/// rectangle's top-left to the view's on-screen location while keeping its size.
		/// </summary>
		public static Rect ScreenVisibleRect(this View view) {
			Rect offsetViewBounds = new Rect();
			int[] location = new int[2];
			view.GetLocationOnScreen(location);
			view.GetGlobalVisibleRect(offsetViewBounds);
			offsetViewBounds.OffsetTo(location[0], location[1]);

			return offsetViewBounds;
		}

		public static void SetHeight(this View view, int heightDp) {
			int pixels = Converter.DpToPx(heightDp);

			// Assigning the params back asks the view to lay itself out again with the new height.
			var lp = view.LayoutParameters!;
			lp.Height = pixels;
			view.LayoutParameters = lp;
		}

		/// <summary>
		/// Zero or negative dp values become 0 px, so this never sets negative padding.
		/// </summary>
		public static void SetPaddingDp(this View view, int left, int top, int right, int bottom) {
			int l = left > 0 ? Converter.DpToPx(left) : 0;
			int t = top > 0 ? Converter.DpToPx(top) : 0;
			int r = right > 0 ? Converter.DpToPx(right) : 0;
			int b = bottom > 0 ? Converter.DpToPx(bottom) : 0;

			view.SetPadding(l, t, r, b);
		}

		/// <summary>
		/// Adds each ancestor's Top while walking up until it reaches a view whose Id equals
		/// parent.Id. Ancestors match by Id, not by reference, and with no match the walk goes to
		/// the root. A child at Top 10 in a container at Top 40 inside parent gives 50.
		/// </summary>
		public static int GetTopRelativeTo(this View child, View parent) {
			int totalTop = child.Top;

			while (child.Parent is View parentView && parentView.Id != parent.Id) {
				totalTop += parentView.Top;
				child = parentView;
			}

			return totalTop;
		}

		public static void SetRoundedCorners(this View layout, float radiusDp) {
			var radiusPx = Converter.DpToPx(radiusDp);
			layout.OutlineProvider = new RoundViewOutlineProvider(radiusPx);
			layout.ClipToOutline = true;
		}
	}
}
