/*
 * Row holder for a month-and-year heading. The label is located once, when the holder is created
 * from a view, and binding writes the model's text into it.
 */
using System;
using System.Reactive.Disposables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsExpiration;

namespace Lanmerio.Android.LoyaltyProgram.ViewHolders
{
    public class MonthAndYearItemViewHolder : CachingViewHolder
    {
        private TextView _titleLabel;
        
        public MonthAndYearItemViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
        
        /// <summary>
        /// The label lookup happens only in this constructor. The JNI-handle constructor above does
        /// not assign _titleLabel.
        /// </summary>
        public MonthAndYearItemViewHolder(View itemView) : base(itemView)
        {
            _titleLabel = itemView.FindViewById<TextView>(Resource.Id.cell_points_expiration_month_and_year_label);
        }

        public void DoBind(MonthAndYearItemViewModel model, CompositeDisposable disposable)
        {
            _titleLabel.Text = model.Text;
        }
    }
}
