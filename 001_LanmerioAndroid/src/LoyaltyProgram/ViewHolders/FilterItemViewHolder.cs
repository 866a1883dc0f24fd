/*
 * Recycler view holder for a purchase filter chip whose item view is itself the label. DoBind
 * stores the model, sets the operation type name once, and binds the label's opacity to the
 * model's selection.
 */
using System;
using System.Reactive.Disposables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase.FeedItems;
using EBind;

namespace Lanmerio.Android.LoyaltyProgram.ViewHolders
{
    /// <summary>
    /// A purchase filter chip: its name, marked while selected. The item view is the label.
    /// </summary>
    public class FilterItemViewHolder : CachingViewHolder
    {
        public FilterItemViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public FilterItemViewHolder(View itemView) : base(itemView)
        {
        }

        public FilterItemViewModel Model { get; private set; }

        public void DoBind(FilterItemViewModel model, CompositeDisposable disposable)
        {
            Model = model;
            // The cast throws if the holder was built with an item view that is not a TextView.
            var label = (TextView)ItemView;
            label.Text = model.OperationTypeName;

            // Full opacity while selected and 0.5 otherwise. The binding goes into the caller's
            // CompositeDisposable, so disposing that set is what ends it.
            disposable.Add(new EBinding
            {
                () => label.Alpha == (model.IsSelected ? 1f : 0.5f)
            });
        }
    }
}
