/*
 * Row holder for a date entry. The item view itself is the text view, and binding copies the
 * model's text into it.
 */
using System;
using System.Reactive.Disposables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase.FeedItems;

namespace Lanmerio.Android.LoyaltyProgram.ViewHolders
{
    public class DateItemViewHolder : CachingViewHolder
    {
        public DateItemViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
        
        public DateItemViewHolder(View itemView) : base(itemView)
        {
        }

        /// <summary>
        /// The cast assumes the row layout's root is a TextView, and any other root type throws
        /// InvalidCastException here.
        /// </summary>
        public void DoBind(DateItemViewModel model, CompositeDisposable disposable)
        {
            ((TextView)ItemView).Text = model.Text;
        }
    }
}
