/*
 * Shows a full-screen dialog for choosing product filters. It has a wrapping list of
 * selected-filter chips above a vertical list of filter rows, and each row's view class is picked
 * by its filter type. OnViewCreated wires both lists to collections on the view model and binds
 * the apply button's text, enabled state and click. It also subscribes to commands that close the
 * dialog or open multicheck and radio sub-dialogs. All of this is scoped to ViewLifecycleOwner.
 * Each row is bound through its own Bind method, which receives the row's view model, the screen's
 * view model and the per-bind disposables.
 */
using System;
using System.Linq;
using Lanmerio.Android.Base;
using Lanmerio.Android.Catalog.FilterItemViews;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.Ecom.ProducModels.Filters;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Ecom.Products.ViewModels.Filters;
using Lanmerio.Common.Extensions;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using DryIoc;
using EBind;
using Google.Flexbox;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Lanmerio.Android.Catalog
{
    internal sealed class ProductsFiltersFragment : BaseDialogFragment<ProductFiltersViewModel>
    {
        /// <summary>
        /// The base class gets a factory rather than a view model. The factory reads the navigation
        /// token from the fragment passed in, so that token must be present when the base invokes
        /// it.
        /// </summary>
        public ProductsFiltersFragment(Func<BrokerToken, ProductFiltersViewModel> newViewModel)
            : base(thisFragment => newViewModel((thisFragment.RequireNavToken())))
        {
        }

        public override int Theme => Resource.Style.PickerFullScreenDialog;

        protected override int LayoutId => Resource.Layout.fragment_products_filters;

        private RecyclerView? _filtersRecycler;
        /// <summary>
        /// Kept as a field so OnWaitingToResponseChanged can reach it later. It is null until
        /// OnViewCreated assigns it, hence the null-conditional call there.
        /// </summary>
        private NestedScrollView? _nestedScrollView;
        private RecyclerView? _selectedFiltersRecycler;

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var title = view.RequireView<TextView>(Resource.Id.title);
            var closeImageButton = view.RequireView<ImageView>(Resource.Id.close_image_button);
            _nestedScrollView = view.RequireView<NestedScrollView>(Resource.Id.nested_scroll_view);
            _selectedFiltersRecycler = view.RequireView<RecyclerView>(Resource.Id.selected_filters_recycler);
            // A flexbox layout lets chips of different widths wrap onto further lines instead of
            // scrolling in a single row.
            _selectedFiltersRecycler.SetLayoutManager(new FlexboxLayoutManager(Context));
            var selectedFiltersAdapter = new ObservableRecyclerAdapter<SelectedFilterItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.cell_selected_filter,
                DataSource = ViewModel.SelectedFilters,
                BindViewHolderDelegate = OnBindSelectedFilter
            };
            _selectedFiltersRecycler.AddItemDecoration(new EvenSpacesItemDecoration(8, 8));
            _selectedFiltersRecycler.SetAdapter(selectedFiltersAdapter);
            _filtersRecycler = view.RequireView<RecyclerView>(Resource.Id.filters_recycler);
            _filtersRecycler.SetLayoutManager(new LinearLayoutManager(Context));
            // The view type of each row is its filter type cast to int. OnCreateFilterView casts
            // it back to choose the view class, so rows of one type only recycle into views of
            // that same class.
            var filtersAdapter = new ObservableRecyclerAdapter<BaseProductFilterItemViewModel, CachingViewHolder>
            {
                DataSource = ViewModel.Filters,
                BindViewHolderDelegate = OnBindFilter,
                GetItemViewTypeDelegate = position => (int)ViewModel.Filters.ElementAt(position).Filter.Type,
                CreateViewHolderDelegate = OnCreateFilterView
            };
            _filtersRecycler.SetAdapter(filtersAdapter);
            var applyButton = view.RequireView<Button>(Resource.Id.apply_button);

            // Assigned once rather than bound, so a later change to ViewModel.Title is not shown.
            title.Text = ViewModel.Title;

            // The comparison lambdas keep the button and both adapters' data sources in step with
            // the view model. The call lambda runs OnWaitingToResponseChanged with the current
            // flag. The two event entries route button clicks to the commands.
            new EBinding
            {
                () => applyButton.Text == ViewModel.ApplyText,
                () => applyButton.Enabled == ViewModel.ApplyAvailable,
                () => selectedFiltersAdapter.DataSource == ViewModel.SelectedFilters,
                () => filtersAdapter.DataSource == ViewModel.Filters,
                () => OnWaitingToResponseChanged(ViewModel.IsWaitingForResponse),
                { applyButton, "Click", ViewModel.ApplyFiltersCommand.Trigger },
                { closeImageButton, "Click", ViewModel.CloseCommand.Trigger }
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);
            // The close button triggers CloseCommand through the binding above, and the dismissal
            // happens here.
            ViewModel.CloseCommand.SafeSubscribe(_ => Dismiss(), ViewLifecycleOwner);
            ViewModel.OpenMultiCheckCommand.SafeSubscribe(OpenMulticheckFilter, ViewLifecycleOwner);
            ViewModel.OpenRadioCheckCommand.SafeSubscribe(OpenRadioFilter, ViewLifecycleOwner);
        }

        private void OnWaitingToResponseChanged(bool isWaitingForResponse)
        {
            // Once waiting ends, the scroll view returns to the top so the user sees the start of
            // the updated lists.
            if (!isWaitingForResponse)
            {
                _nestedScrollView?.SmoothScrollTo(0, 0);
            }
        }

        /// <summary>
        /// Binds one chip. Its text is drawn with the highlighted part in the highlight color.
        /// </summary>
        private void OnBindSelectedFilter(CachingViewHolder viewHolder, SelectedFilterItemViewModel itemViewModel, int index, System.Reactive.Disposables.CompositeDisposable disposables)
        {
            var textView = viewHolder.RequireCachedView<TextView>(Resource.Id.text_view);
            var imageView = viewHolder.RequireCachedView<ImageView>(Resource.Id.image_view);

            textView.SetColorSpan(Context, itemViewModel.Text, itemViewModel.HightlightedText, Resource.Color.catalog_filter_highlighted_text_color);
            // Both branches set the background and the icon. This stops a recycled holder from
            // keeping the look of the chip it showed before.
            if (itemViewModel.IsDeleteAll)
            {
                viewHolder.ItemView.SetBackgroundResource(Resource.Drawable.all_filter_full);
                imageView.SetImageResource(Resource.Drawable.ic_all_filters_24_px);
            }
            else
            {
                viewHolder.ItemView.SetBackgroundResource(Resource.Drawable.filter_blue_background);
                imageView.SetImageResource(Resource.Drawable.ic_close_small_blue_24_px);
            }

            // The click binding goes into the disposables the adapter passes for this bind, not
            // into the fragment's lifecycle.
            new EBinding
            {
                { viewHolder.ItemView, "Click", () => ViewModel.SelectedFilterSelectedCommand.Trigger(itemViewModel) }
            }.AddTo(disposables);
        }

        /// <summary>
        /// The int argument is the view type, which is the filter type of the row. An unknown
        /// filter type throws, and no empty row is shown.
        /// </summary>
        private CachingViewHolder OnCreateFilterView(ViewGroup recyclerView, int position)
        {
            var filterType = (ProductFilterType)position;

            CachingViewHolder viewHolder = filterType switch
            {
                ProductFilterType.Range => new CachingViewHolder(new RangeFilterItemView(Context!)),
                ProductFilterType.Check => new CachingViewHolder(new CheckFilterItemView(Context!)),
                ProductFilterType.Radio => new CachingViewHolder(new RadioFilterItemView(Context!)),
                ProductFilterType.MultiCheck => new CachingViewHolder(new MulticheckFilterItemView(Context!)),
                _ => throw new InvalidOperationException($"got filter of unknown type {filterType}")
            };
            // Copies the recycler's own layout parameters, so each row takes the same width and
            // height settings as the list itself.
            viewHolder.ItemView.LayoutParameters = new ViewGroup.LayoutParams(recyclerView.LayoutParameters);
            return viewHolder;
        }

        private void OnBindFilter(CachingViewHolder viewHolder, BaseProductFilterItemViewModel itemViewModel, int index, System.Reactive.Disposables.CompositeDisposable disposables)
        {
            // Matches on the view class first, then checks the view model type. If the pair does
            // not match, the row is left unbound instead of throwing.
            switch (viewHolder.ItemView)
            {
                case RangeFilterItemView rangeFilterView:
                    if (itemViewModel is ProductRangeFilterItemViewModel rangeFilterViewModel)
                    {
                        rangeFilterView.Bind(rangeFilterViewModel, ViewModel, disposables);
                    }
                    break;
                case CheckFilterItemView checkFilterView:
                    if (itemViewModel is ProductCheckFilterItemViewModel checkFilterViewModel)
                    {
                        checkFilterView.Bind(checkFilterViewModel, ViewModel, disposables);
                    }
                    break;
                case RadioFilterItemView radioFilterView:
                    if (itemViewModel is ProductRadioFilterItemViewModel radioFilterViewModel)
                    {
                        radioFilterView.Bind(radioFilterViewModel, ViewModel, disposables);
                    }
                    break;
                case MulticheckFilterItemView multicheckFilterView:
                    if (itemViewModel is ProductMultiCheckFilterItemViewModel multicheckFilterViewModel)
                    {
                        multicheckFilterView.Bind(multicheckFilterViewModel, ViewModel, disposables);
                    }
                    break;
            }
        }

        /// <summary>
        /// Resolves the fragment factory from the container and creates the multicheck dialog. The
        /// command's token travels to the child as its arguments bundle.
        /// </summary>
        private void OpenMulticheckFilter(BrokerToken parameter)
        {
            var fragment = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<FragmentFactory>()
                                                                              .Instantiate<ProductsFilterMulticheckFragment>();
            fragment.Arguments = parameter.ToNavBundle();
            // Showing through ChildFragmentManager makes this dialog the owner of the sub-dialog.
            // No tag is given, so it cannot be looked up by tag afterwards.
            fragment.Show(ChildFragmentManager, null);
        }

        /// <summary>
        /// Same steps as OpenMulticheckFilter, but it opens the radio filter dialog.
        /// </summary>
        private void OpenRadioFilter(BrokerToken parameter)
        {
            var fragment = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<FragmentFactory>()
                                                                              .Instantiate<ProductsFilterRadioFragment>();
            fragment.Arguments = parameter.ToNavBundle();
            fragment.Show(ChildFragmentManager, null);
        }
    }
}
