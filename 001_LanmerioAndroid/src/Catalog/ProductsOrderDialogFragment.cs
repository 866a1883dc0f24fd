/*
 * Shows a bottom-sheet dialog that lets the user pick one sorting option from a checkbox list
 * owned by ProductsOrderViewModel. The view model is built from the fragment's navigation token.
 * Each row's checkbox state is derived from the view model's SelectedValue, and a row click writes
 * that value back. The apply and close buttons only forward clicks to the view model, and the
 * dialog dismisses itself when the view model emits CloseDialogCommand.
 */
using System;
using System.Linq.Expressions;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Extensions;
using Google.Android.Material.BottomSheet;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Content;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.Lifecycle;

namespace Lanmerio.Android.Catalog
{
    internal class ProductsOrderDialogFragment:
        BaseBottomSheetDialogFragment<ProductsOrderViewModel>
    {
        public ProductsOrderDialogFragment(Func<BrokerToken, ProductsOrderViewModel> newViewModel)
            :base(thisFragment => newViewModel(thisFragment.RequireNavToken()))
        {
        }

        public override int Theme => Resource.Style.BottomSheetDialogTheme;

        protected override int LayoutId => Resource.Layout.dialog_bottom_products_order;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            // Subscribed in OnCreate rather than OnViewCreated so the dismiss request is handled
            // once per fragment, not once per recreated view.
            ViewModel.CloseDialogCommand.SafeSubscribe(_ => Dismiss(), this);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var tvTitle = view.RequireView<TextView>(Resource.Id.tv_title);
            var closeButton = view.RequireView<ImageView>(Resource.Id.closeButton);
            var rvOrderOptions = view.RequireView<RecyclerView>(Resource.Id.rv_order_options);
            var applyButton = view.RequireView<Button>(Resource.Id.apply_button);

            tvTitle.Text = ViewModel.Title;
            applyButton.Text = ViewModel.ApplyButtonTitle;

            // Options come straight from ViewModel.OrderOptions; each string is both the row label
            // and the value compared with SelectedValue.
            var adapter = new ObservableRecyclerAdapter<string, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.item_order_checkbox,
                BindViewHolderDelegate = BindOrderOption,
                DataSource = ViewModel.OrderOptions
            };
            
            rvOrderOptions.SetLayoutManager(new LinearLayoutManager(Context));
            rvOrderOptions.SetAdapter(adapter);

            var binding = new EBind.EBinding();
            
            binding.Add(applyButton, nameof(applyButton.Click), ViewModel.ApplyButtonClick);
            binding.Add(closeButton, nameof(closeButton.Click), ViewModel.CloseButtonClick);

            // Tying the button bindings to the view lifecycle drops them when the view is
            // destroyed, so a recreated view does not stack duplicate click handlers.
            binding.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        void BindOrderOption(CachingViewHolder vh, string item, int index, CompositeDisposable disposable)
        {
            var checkbox = vh.RequireCachedView<CheckBox>(Resource.Id.cb_order);
            checkbox.Text = item;
            
            var binding = new EBind.EBinding();

            // The checkbox mirrors whether this row's item equals SelectedValue, so changing the
            // selection re-evaluates every bound row and only the matching one shows as checked.
            binding.Add(() => checkbox.Checked == (item == ViewModel.SelectedValue));
            
            // The click is taken on the whole row view, using the Click event name, so tapping
            // anywhere on the row selects its item.
            binding.Add(vh.ItemView, nameof(checkbox.Click), () => ViewModel.SelectedValue = item);
            
            // The row's bindings join the disposable the adapter supplies for this bind, so they
            // are released together with it.
            binding.AddTo(disposable);
        }
    }
}
