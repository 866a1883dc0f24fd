/*
 * Shows a dialog of search filters: a flexbox list of selected-filter chips above a vertical list
 * of filter rows, where each row's filter type decides which item view is built. Both lists take
 * their rows from the view model's collections. Bindings keep the apply button's text and enabled
 * state, and both adapter sources, in step with the view model. Clicks trigger view model
 * commands, and subscriptions to the close, multi-check and radio commands dismiss the dialog or
 * open a child dialog with the command's parameter. The bindings and subscriptions are given the
 * view lifecycle owner.
 */
using System;
using DryIoc;
using System.Linq;
using System.Reactive.Disposables;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Catalog.FilterItemViews;
using Lanmerio.Android.Common;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Ecom.Search;
using Lanmerio.Common.Ecom.Search.FilterViewModels;
using Lanmerio.Common.Extensions;
using EBind;
using DI = Lanmerio.Common.DependencyInjection.DI;

namespace Lanmerio.Android.Catalog.Search
{
    /// <summary>
    /// A dialog fragment whose view model is built by the factory passed to the base class.
    /// </summary>
    internal class SearchProductsFiltersFragment : BaseDialogFragment<SearchFiltersViewModel>
    {
        /// <summary>
        /// Kept as fields once OnViewCreated has found them, while the adapters stay local and are
        /// reached through the bindings.
        /// </summary>
        private RecyclerView _filtersRecycler;
        private RecyclerView _selectedFiltersRecycler;

        /// <summary>
        /// The factory takes the fragment and returns its view model, and is passed unchanged to
        /// the base dialog fragment.
        /// </summary>
        public SearchProductsFiltersFragment(Func<AndroidX.Fragment.App.Fragment, SearchFiltersViewModel> newViewModel) : base(
            newViewModel)
        {
        }

        public override int Theme => Resource.Style.NavigationDialogFragment;


        protected override int LayoutId => Resource.Layout.fragment_search_products_filters;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // The base call comes before any view lookup or ViewModel access below.
            base.OnViewCreated(view, savedInstanceState);

            var toolbarTitleTextView = view.RequireView<TextView>(Resource.Id.title_text_view);
            var closeButton = view.RequireView<ImageView>(Resource.Id.close_button);

            _selectedFiltersRecycler = view.RequireView<RecyclerView>(Resource.Id.selected_filters_recycler);
            // The flexbox layout manager wraps the chips onto new lines when a row fills up.
            _selectedFiltersRecycler.SetLayoutManager(new Google.Flexbox.FlexboxLayoutManager(Context));
            var selectedFiltersAdapter = new ObservableRecyclerAdapter<SelectedFilterItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.item_selected_filter,
                DataSource = ViewModel.SelectedFilters,
                BindViewHolderDelegate = OnBindSelectedFilter
            };
            // Applies spacing of 8 and 8 around each chip.
            _selectedFiltersRecycler.AddItemDecoration(new EvenSpacesItemDecoration(8, 8));
            _selectedFiltersRecycler.SetAdapter(selectedFiltersAdapter);

            _filtersRecycler = view.RequireView<RecyclerView>(Resource.Id.filters_recycler_view);
            _filtersRecycler.SetLayoutManager(new AndroidX.RecyclerView.Widget.LinearLayoutManager(Context));
            var filtersAdapter = new ObservableRecyclerAdapter<BaseFilterItemViewModel, CachingViewHolder>
            {
                GetItemViewTypeDelegate = position => (int)ViewModel.Filters.ElementAt(position).Filter.Type,
                CreateViewHolderDelegate = OnCreateFilterView,
                DataSource = ViewModel.Filters,
                BindViewHolderDelegate = OnBindFilter
            };
            _filtersRecycler.SetAdapter(filtersAdapter);

            var applyButton = view.RequireView<Button>(Resource.Id.apply_button);

            // The title is read once here and is not bound, so later changes to it do not reach
            // the toolbar.
            toolbarTitleTextView.Text = ViewModel.Title;

            var binding = new EBinding();

            // The first four entries keep the view side equal to the view model property. The
            // adapter entries reattach a list when the view model replaces a collection. The last
            // two entries wire button clicks to command triggers.
            binding
                .Add(() => applyButton.Text == ViewModel.ApplyText)
                .Add(() => applyButton.Enabled == ViewModel.ApplyAvailable)
                .Add(() => selectedFiltersAdapter.DataSource == ViewModel.SelectedFilters)
                .Add(() => filtersAdapter.DataSource == ViewModel.Filters)

                .Add(applyButton, "Click", ViewModel.ApplyFiltersCommand.Trigger)
                .Add(closeButton, "Click", ViewModel.CloseCommand.Trigger);

            binding.AutoDisposeOnDestroy(ViewLifecycleOwner);

            // Dismissing on the close command closes this dialog and its child dialogs.
            ViewModel.CloseCommand.SafeSubscribe(_ => Dismiss(), ViewLifecycleOwner);
            ViewModel.OpenMultiCheckCommand.SafeSubscribe(OpenMulticheckFilter, ViewLifecycleOwner);
            ViewModel.OpenRadioCheckCommand.SafeSubscribe(OpenRadioFilter, ViewLifecycleOwner);
        }

        private void OnBindSelectedFilter(
            CachingViewHolder viewHolder,
            SelectedFilterItemViewModel itemViewModel,
            int index,
            CompositeDisposable disposables)
        {
            var textView = viewHolder.RequireCachedView<TextView>(Resource.Id.selected_filter_text_view);
            var imageView = viewHolder.RequireCachedView<ImageView>(Resource.Id.selected_filter_icon);

            // Colors the highlighted part of the chip text with the iris color.
            textView.SetColorSpan(Context, itemViewModel.Text, itemViewModel.HightlightedText, Resource.Color.lanmerio_iris);

            // The delete-all chip gets an orange background and a delete icon. Every other chip
            // gets a gray background and a chevron.
            if (itemViewModel.IsDeleteAll)
            {
                viewHolder.ItemView.SetBackgroundResource(Resource.Drawable.background_orange_filter_chip);
                imageView.SetImageResource(Resource.Drawable.ic_filter_delete);
            }
            else
            {
                viewHolder.ItemView.SetBackgroundResource(Resource.Drawable.background_gray89_filter_chip);
                imageView.SetImageResource(Resource.Drawable.ic_shevron_right_small);
            }

            // The click binding goes into the disposables the adapter hands in for this row, so it
            // is tied to that row's binding.
            var binding = new EBinding();
            binding.Add(viewHolder.ItemView, "Click", () => ViewModel.SelectedFilterSelectedCommand.Trigger(itemViewModel));
            binding.AddTo(disposables);
        }

        private CachingViewHolder OnCreateFilterView(ViewGroup recyclerView, int viewType)
        {
            // The view type is the filter type of the row, so a holder is reused only for a
            // filter of the same kind.
            CachingViewHolder viewHolder = null;

            // A view type with no case leaves the holder null, and null is returned to the
            // adapter.
            switch ((SearchFilterType)viewType)
            {
                case SearchFilterType.Range:
                    viewHolder = new CachingViewHolder(new RangeFilterItemView(Context));
                    break;
                case SearchFilterType.Checkbox:
                    viewHolder = new CachingViewHolder(new CheckFilterItemView(Context));
                    break;
                case SearchFilterType.Radio:
                    viewHolder = new CachingViewHolder(new RadioFilterItemView(Context));
                    break;
                case SearchFilterType.MultiCheckbox:
                    viewHolder = new CachingViewHolder(new MulticheckFilterItemView(Context));
                    break;
            }

            if (viewHolder != null)
            {
                // Copies the recycler's own layout parameters into a new object for the item view.
                viewHolder.ItemView.LayoutParameters = new ViewGroup.LayoutParams(recyclerView.LayoutParameters);
            }

            return viewHolder;
        }

        private void OnBindFilter(
            CachingViewHolder viewHolder,
            BaseFilterItemViewModel itemViewModel,
            int index,
            CompositeDisposable disposables)
        {
            // A row is bound only when both the item view and the item view model are of the
            // matching kind. A holder from another filter type leaves the row unbound. Each view
            // binds against both its item and the screen view model.
            switch (viewHolder.ItemView)
            {
                case RangeFilterItemView rangeFilterView when itemViewModel is RangeFilterItemViewModel rangeFilterViewModel:
                    rangeFilterView.Bind(rangeFilterViewModel, ViewModel, disposables);
                    break;

                case CheckFilterItemView checkFilterView when itemViewModel is CheckFilterItemViewModel checkFilterViewModel:
                    checkFilterView.Bind(checkFilterViewModel, ViewModel, disposables);
                    break;

                case RadioFilterItemView radioFilterView when itemViewModel is RadioFilterItemViewModel radioFilterViewModel:
                    radioFilterView.Bind(radioFilterViewModel, ViewModel, disposables);
                    break;

                case MulticheckFilterItemView multicheckFilterView when itemViewModel is MultiCheckFilterItemViewModel multicheckFilterViewModel:
                    multicheckFilterView.Bind(multicheckFilterViewModel, ViewModel, disposables);
                    break;
            }
        }

        private void OpenMulticheckFilter(SearchMultiCheckFilterViewModel.Parameter parameter)
        {
            // The factory is resolved from the container and creates the child fragment.
            var multiSelectFilterFragment = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<AndroidX.Fragment.App.FragmentFactory>()
                                              .Instantiate<SearchProductsFilterMulticheckFragment>();
            // The command's parameter travels to the child dialog as its arguments bundle.
            multiSelectFilterFragment.Arguments = parameter.ToNavBundle();
            // Showing it on the child fragment manager makes it a child of this dialog. The null
            // tag gives it no tag to look it up by.
            multiSelectFilterFragment.Show(ChildFragmentManager, null);
        }
        
        private void OpenRadioFilter(SearchRadioFilterViewModel.Parameter parameter)
        {
            // Built the same way as the multi-check dialog, but with the radio filter fragment.
            var radioSelectFilterFragment = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<AndroidX.Fragment.App.FragmentFactory>()
                                                      .Instantiate<SearchProductsFilterRadioFragment>();
            radioSelectFilterFragment.Arguments = parameter.ToNavBundle();

            radioSelectFilterFragment.Show(ChildFragmentManager, null);
        }
    }
}
