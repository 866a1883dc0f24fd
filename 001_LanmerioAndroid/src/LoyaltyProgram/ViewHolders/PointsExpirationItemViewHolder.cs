/*
 * Row holder for a points-expiration entry. It finds the icon and two labels once at construction,
 * and on bind picks the icon's background and image by point type, then writes the title and
 * formatted points.
 */
using System;
using System.Reactive.Disposables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsExpiration;
using Lanmerio.Common.LoyaltyProgram.Enums;

namespace Lanmerio.Android.LoyaltyProgram.ViewHolders
{
    public class PointsExpirationItemViewHolder : CachingViewHolder
    {
        private ImageView _ballsIcon;
        private TextView _titleLabel;
        private TextView _valueLabel;

        public PointsExpirationItemViewHolder(IntPtr javaReference, JniHandleOwnership transfer) :
            base(javaReference, transfer)
        {
        }

        public PointsExpirationItemViewHolder(View itemView) : base(itemView)
        {
            _ballsIcon = itemView.FindViewById<ImageView>(Resource.Id.cell_points_expiration_balls);
            // This id is the same one MonthAndYearItemViewHolder uses for its label, so both row
            // layouts use that id for their title text.
            _titleLabel = itemView.FindViewById<TextView>(Resource.Id.cell_points_expiration_month_and_year_label);
            _valueLabel = itemView.FindViewById<TextView>(Resource.Id.cell_points_expiration_value_label);
        }

        public void DoBind(PointsExpirationItemViewModel model, CompositeDisposable disposable)
        {
            // Only RegularPoint gets the regular drawables. Any other ExpirationPointType value
            // falls to the express drawables for both the background and the image.
            var isRegularPoint = model.PointType == ExpirationPointType.RegularPoint;
            _ballsIcon.SetBackgroundResource(isRegularPoint
                ? Resource.Drawable.bg_purchase_expiration_regular_points
                : Resource.Drawable.bg_purchase_expiration_express_points);
            _ballsIcon.SetImageResource(isRegularPoint
                ? Resource.Drawable.ic_purchase_expiration_regular_points
                : Resource.Drawable.ic_purchase_expiration_express_points);
            _titleLabel.Text = model.Title;
            _valueLabel.Text = model.PointsFormat;
        }
    }
}
