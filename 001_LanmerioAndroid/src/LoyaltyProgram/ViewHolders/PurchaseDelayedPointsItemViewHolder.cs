/*
 * Row holder for a delayed-points line within a purchase feed item. Its three text views are
 * fetched with RequireView at construction. Binding sets the operation name and points, and writes
 * the order and time text with a color span on the order part.
 */
using System;
using System.Reactive.Disposables;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase.FeedItems;

namespace Lanmerio.Android.LoyaltyProgram.ViewHolders
{
    public class PurchaseDelayedPointsItemViewHolder : CachingViewHolder
    {
        private TextView _titleText;
        private TextView _timeText;
        private TextView _pointsText;

        public PurchaseDelayedPointsItemViewHolder(IntPtr javaReference, JniHandleOwnership transfer) :
            base(javaReference, transfer)
        {
        }

        public PurchaseDelayedPointsItemViewHolder(View itemView) : base(itemView)
        {
            // Unlike the other holders, these lookups use RequireView rather than FindViewById.
            _titleText = itemView.RequireView<TextView>(Resource.Id.dotted_points_label_delayed);
            _timeText = itemView.RequireView<TextView>(Resource.Id.points_and_date_points_on_time_label);
            _pointsText = itemView.RequireView<TextView>(Resource.Id.dotted_points_points_delayed);
        }

        /// <summary>
        /// The context is passed in by the caller because it is needed to resolve the color
        /// resource for the span.
        /// </summary>
        public void DoBind(Context context, PurchaseItemViewModel model, CompositeDisposable disposable)
        {
            _titleText.Text = model.DelayedPointsOperationName;
            _pointsText.Text = model.DelayedPoints;
            // The full text is the order string followed directly by the time string with no
            // separator. The order part is passed again along with black_gray for that prefix to
            // be colored.
            _timeText.SetColorSpan(context, model.FormattedDelayedPointsOrder + model.FormattedDelayedPointsTime,
                model.FormattedDelayedPointsOrder, Resource.Color.black_gray);
        }
    }
}
