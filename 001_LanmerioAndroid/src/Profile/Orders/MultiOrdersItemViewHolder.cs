/*
 * A list cell that groups several orders ready for pickup into one card. DoBind builds a
 * count-based title and a subtitle from the first order's store and pickup time. It fills a nested
 * ListView with one row per order and sizes that list to its full content height. It then rebinds
 * the "get orders" button to the current group. The button binding lives in _reuseDisposable, so
 * each rebind of a recycled holder first drops the previous one.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.Profile.Orders;
using EBind;
using Google.Android.Material.Button;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Linq;

namespace Lanmerio.Android.Profile.Orders;

public class MultiOrdersItemViewHolder : CachingViewHolder
{
    Context _context;
    OrdersViewModel _ordersViewModel;
    ListView _ordersListView;
    TextView _multiordersTitleTextView;
    TextView _multiordersSubtitleTextView;
    System.Collections.Generic.List<IDisposable> _reuseDisposable = new();
    MaterialButton _getOrdersButton;

    public MultiOrdersItemViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public MultiOrdersItemViewHolder(View itemView, Context context, OrdersViewModel ordersViewModel) : base(itemView)
    {
        _ordersViewModel = ordersViewModel;

        _multiordersTitleTextView = itemView.FindViewById<TextView>(Resource.Id.multiordersTitleTextView);
        _multiordersSubtitleTextView = itemView.FindViewById<TextView>(Resource.Id.multiordersSubtitleTextView);
        _ordersListView = itemView.FindViewById<ListView>(Resource.Id.ordersListView);
        _getOrdersButton = itemView.FindViewById<MaterialButton>(Resource.Id.getOrdersButton);
        _context = context;
        _ordersViewModel = ordersViewModel;
    }

    public void DoBind(List<OrderItemViewModel> orderItemViewModels, CompositeDisposable disposable)
    {
        // The list must not be empty: First() throws on an empty list, and the subtitle assumes
        // the first order's store and time stand for the whole group.
        var orderInMulti = orderItemViewModels.First();
        // The count and three word forms go to GrammarHelper.DeclineNoun, so the title agrees in
        // number with the order count.
        var nounOrder = GrammarHelper.DeclineNoun(orderItemViewModels.Count, new[] { "заказ", "заказа", "заказов" });
        var nounReady = GrammarHelper.DeclineNoun(orderItemViewModels.Count, new[] { "готов", "готовы", "готовы" });

        _multiordersTitleTextView.Text = $"{orderItemViewModels.Count} {nounOrder} {nounReady} к выдаче";

        _multiordersSubtitleTextView.Text = "самовывоз " + orderInMulti.StoreName + " • " + orderInMulti.BySelfDateTimeText;

        var adapter = new SubordersListAdapter(_context, orderItemViewModels, _ordersViewModel);
        _ordersListView.Adapter = adapter;

        // Each row is measured so the nested list can be as tall as its content. For example,
        // three rows of 100 px with a 2 px divider give 300 + 2 × 2 = 304 px.
        int totalHeight = 0;

        for (int i = 0; i < adapter.Count; i++)
        {
            View listItem = adapter.GetView(i, null, _ordersListView);
            // Measure(0, 0) passes zero specs, which means unspecified, so each row reports its
            // natural height.
            listItem.Measure(0, 0);
            totalHeight += listItem.MeasuredHeight;
        }

        var param = _ordersListView.LayoutParameters;

        param.Height = totalHeight + (_ordersListView.DividerHeight * (adapter.Count - 1));

        _ordersListView.LayoutParameters = param;
        _ordersListView.RequestLayout();

        // Disposing the previous binding stops a recycled holder's button from still acting on an
        // earlier group of orders.
        foreach (var reuse in _reuseDisposable)
            reuse.Dispose();
        _reuseDisposable.Clear();

        new EBinding()
            .Add(_getOrdersButton, nameof(_getOrdersButton.Click), () => _ordersViewModel.OnGetOrderClick(orderItemViewModels))
            .AddTo(_reuseDisposable);

    }
}
