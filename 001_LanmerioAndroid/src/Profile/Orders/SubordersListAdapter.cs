/*
 * An ArrayAdapter that renders each suborder as an OrdersItem row with a date header, price,
 * details and product images. Rows are recycled through convertView. Every GetView call rebinds
 * the texts, the header and a new product adapter for its position. Click and touch handlers are
 * attached only when a row is first inflated, and they find their suborder through the position
 * stored in the row's Tag, so recycled rows stay correct.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Profile.Orders;
using JetBrains.Annotations;

namespace Lanmerio.Android.Profile.Orders
{
    public class SubordersListAdapter : ArrayAdapter<OrderItemViewModel>
    {
        /// <summary>
        /// The same list the base ArrayAdapter receives. Count and GetView read it directly.
        /// </summary>
        private List<OrderItemViewModel> _orderItemViewModels;
        private OrdersViewModel _ordersViewModel;

        public SubordersListAdapter(
            [NotNull] Context context,[NotNull] List<OrderItemViewModel> objects, OrdersViewModel ordersViewModel) :
            base(context, 0, objects)
        {
            _orderItemViewModels = objects;
            _ordersViewModel = ordersViewModel;
        }

        /// <summary>
        /// Reports the size of the stored list.
        /// </summary>
        public override int Count => _orderItemViewModels.Count;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Reuses convertView when Android supplies one; otherwise it inflates a new row
            // without attaching it to the parent, as adapter rows require. If inflation yields
            // null, the method returns null.
            var view = convertView ?? LayoutInflater.From(Context)?.Inflate(Resource.Layout.OrdersItem, parent, false);

            // Views are filled on every call; handlers are attached only when a row is first
            // inflated.
            if (view != null)
            {
                var headerLayout = view.RequireView<OrdersItemHeaderLayout>(Resource.Id.headerLayout);
                var decriptionTextView = view.FindViewById<TextView>(Resource.Id.deliveryDateTextView);
                var priceTextView = view.FindViewById<TextView>(Resource.Id.priceTextView);
                var dateHeader = view.FindViewById<TextView>(Resource.Id.heading_date);
                var detailsTextView = view.FindViewById<TextView>(Resource.Id.detailsTextView);
                var productsRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.productImagesRecyclerView);

                // The row handlers read the current position from the row tag, so a row navigates
                // to the suborder it currently shows.
                var item = _orderItemViewModels[position];
                view.Tag = new Java.Lang.Integer(position);
                decriptionTextView.Text = item.CountOfProductsText;
                priceTextView.Text = item.PriceText;
                detailsTextView.Text = item.DetailLabel;

                // Заголовочная ячейка с датой.
                dateHeader.Text = item.DateHeader;
                dateHeader.Visibility = item.IsShowHeader ? ViewStates.Visible : ViewStates.Gone;

                headerLayout.Bind(item.HeaderViewModel, true);

                var ordersAdapter = new ObservableRecyclerAdapter<OrderItemProductItemViewModel, CachingViewHolder>
                {
                    CellLayoutId = Resource.Layout.OrderProductItem,
                    DataSource = item.Products,
                    BindViewHolderDelegate = OnBindOrderProduct,
                    ClickCallback = (vh, m, i) =>
                    {
                        // Captures the item from this call. This matches the row, because the
                        // product adapter is rebuilt on every GetView.
                        _ordersViewModel.NavigateToDetails(item);
                    }
                };
                productsRecyclerView.SetAdapter(ordersAdapter);

                // A row tap, a product tap and a tap on the image strip all open details of
                // the same suborder.
                if (convertView == null)
                {
                    view.Click += (o, e) =>
                    {
                        // The Tag is read at click time. For example, a row first inflated at
                        // position 0 and later reused for position 7 has Tag 7 and opens the
                        // suborder at index 7.
                        _ordersViewModel.NavigateToDetails(_orderItemViewModels[((Java.Lang.Integer)view.Tag).IntValue()]);
                    };
                    productsRecyclerView.Touch += (o, e) =>
                    {
                        // Leaving Handled false lets the strip keep scrolling and still pass
                        // product clicks to its adapter.
                        e.Handled = false;
                        // Only a finger lift while the strip is idle counts as a tap, so ending a
                        // scroll does not navigate.
                        if (e.Event?.ActionMasked == MotionEventActions.Up
                            && productsRecyclerView.ScrollState == RecyclerView.ScrollStateIdle)
                        {
                            _ordersViewModel.NavigateToDetails(_orderItemViewModels[((Java.Lang.Integer)view.Tag).IntValue()]);
                        }
                    };
                }
            }

            return view;
        }

        private void OnBindOrderProduct(
            CachingViewHolder viewHolder, OrderItemProductItemViewModel item,
            int position, CompositeDisposable disposable)
        {
            // With a null or empty path, the recycled image view keeps whatever it showed before.
            var imageView = viewHolder.FindCachedView<ImageView>(Resource.Id.imageView);
            if (!string.IsNullOrEmpty(item.ImagePath))
            {
                imageView.FromUrl(item.ImagePath, false);
            }
        }
    }
}
