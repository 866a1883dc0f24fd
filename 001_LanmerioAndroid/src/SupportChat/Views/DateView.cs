/*
 * A full-width, wrap-height chat row that inflates the date layout into itself and exposes its
 * date TextView.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Lanmerio.Android.Extensions;

using View = Android.Views.View;

namespace Lanmerio.Android.SupportChat.Views
{
	public sealed class DateView : ConstraintLayout, IChatContentView
	{
		public TextView DateTextView { get; }

		public DateView(Context context) : base(context)
		{
			Inflate(context, Resource.Layout.view_date_row, this);

			LayoutParameters = new ViewGroup.LayoutParams(-1, -2);

			// Because it is an IChatContentView, the support chat layout manager never forces it
			// to full width under the single-macro rule.
			DateTextView = RequireViewExtensions.RequireView<TextView>(this, Resource.Id.DateTextView);
		}
	}
}
