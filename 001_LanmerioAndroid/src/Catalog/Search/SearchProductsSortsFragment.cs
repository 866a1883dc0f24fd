/*
 * Lets the user pick one sort order for search results in a bottom sheet. Each option is a check
 * box row bound to the view model's selected sort, and a row click triggers SelectSortCommand with
 * that option. The apply and close buttons trigger their own commands. CloseCommand is subscribed
 * for the fragment's life and dismisses the sheet; the view bindings end when the view is
 * destroyed.
 */
using Lanmerio.Common.Extensions;
using System;
using System.Reactive.Disposables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Ecom.Search;

namespace Lanmerio.Android.Catalog.Search
{
    /// <summary>
    /// The sort choice of the search results, as a bottom sheet: one checked option, applied by the
    /// button.
    /// </summary>
    internal class SearchProductsSortsFragment : BaseBottomSheetDialogFragment<SearchSortsViewModel>
    {
        public SearchProductsSortsFragment(Func<AndroidX.Fragment.App.Fragment, SearchSortsViewModel> newViewModel)
            : base(newViewModel)
        {
        }

        public override int Theme => Resource.Style.BottomSheetDialogTheme;

        protected override int LayoutId => Resource.Layout.dialog_bottom_products_order;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.CloseCommand.SafeSubscribe(_ => Dismiss(), this);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var title = view.RequireView<TextView>(Resource.Id.tv_title);
            var closeButton = view.RequireView<ImageView>(Resource.Id.closeButton);
            var sorts = view.RequireView<RecyclerView>(Resource.Id.rv_order_options);
            var applyButton = view.RequireView<Button>(Resource.Id.apply_button);

            title.Text = ViewModel.Title;
            applyButton.Text = ViewModel.ApplyText;

            // The source is set once here; each row's own bindings go into the disposable set the
            // adapter passes to BindSort.
            var adapter = new ObservableRecyclerAdapter<SortItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.item_order_checkbox,
                BindViewHolderDelegate = BindSort,
                DataSource = ViewModel.Sorts
            };

            sorts.SetLayoutManager(new LinearLayoutManager(Context));
            sorts.SetAdapter(adapter);

            var binding = new EBind.EBinding();
            binding.Add(applyButton, nameof(applyButton.Click), () => ViewModel.ApplyCommand.Trigger());
            binding.Add(closeButton, nameof(closeButton.Click), () => ViewModel.CloseCommand.Trigger());
            binding.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        void BindSort(CachingViewHolder vh, SortItemViewModel item, int index, CompositeDisposable disposable)
        {
            var checkbox = vh.RequireCachedView<CheckBox>(Resource.Id.cb_order);
            // The title is set on every bind, since rows are reused for other options.
            checkbox.Text = item.Title;

            var binding = new EBind.EBinding();
            // Checked is set from whether this option is the selected one, compared with ==.
            binding.Add(() => checkbox.Checked == (item == ViewModel.SelectedSort));
            // nameof only yields "Click"; the event is taken from the whole row view, so a tap
            // anywhere on the row selects the option.
            binding.Add(vh.ItemView, nameof(checkbox.Click), () => ViewModel.SelectSortCommand.Trigger(item));
            binding.AddTo(disposable);
        }
    }
}
