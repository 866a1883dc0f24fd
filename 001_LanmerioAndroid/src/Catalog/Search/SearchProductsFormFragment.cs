/*
 * Runs the product-search form screen. It has a search box, a cancel button, a "searching"
 * sticker, a no-result panel and one recycler that stacks autofill, query history, popular and
 * category sections. OnViewCreated sends view events to the view model: typed text sets
 * SearchQuery, submit triggers SearchCommand, and cancel or back triggers CloseCommand. It also
 * binds view-model state back onto the views and ties every subscription to the view lifecycle.
 * Each section header is its own adapter over a list that holds either nothing or the view model
 * itself. A global-layout listener pads the recycler bottom by the height lying outside the
 * window's visible frame.
 */
using Lanmerio.Android.Common.UiExtensions;
using System;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Activity;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AsyncAwaitBestPractices;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Ecom.Search;
using Lanmerio.Common.Extensions;
using DryIoc;
using Google.Flexbox;
using Java.IO;
using Java.Lang;
using EBind;
using VisibilitySwitch;
using Exception = System.Exception;
using Object = Java.Lang.Object;
using SearchView = AndroidX.AppCompat.Widget.SearchView;
using Size = Android.Util.Size;
using Uri = Android.Net.Uri;
using View = Android.Views.View;

namespace Lanmerio.Android.Catalog.Search;

internal class SearchProductsFormFragment : BaseFragment<SearchProductsFormViewModel>
{
    /// <summary>
    /// The base gets a factory, not a view model. The lambda reads the navigation parameter from
    /// the fragment instance it is handed, so the parameter is looked up only when the base invokes
    /// the factory.
    /// </summary>
    public SearchProductsFormFragment(Func<SearchProductsFormViewModel.Parameter, SearchProductsFormViewModel> newViewModel) 
        : base(thisFragment 
               => newViewModel(thisFragment.RequireNavParam<SearchProductsFormViewModel.Parameter>()))
    {}

    /// <summary>
    /// Assigned in OnViewCreated. OnGlobalLayout checks it for null because it may run when no view
    /// exists.
    /// </summary>
    private RecyclerView _contentRecycler;
    /// <summary>
    /// These three header lists each hold zero or one item, filled by AddOrClearHeaderList. One
    /// item makes the header adapter render a single header row, and zero hides that header.
    /// </summary>
    private readonly ObservableCollection<SearchProductsFormViewModel> _historyHeaders = new();
    private readonly ObservableCollection<SearchProductsFormViewModel> _popularsHeaders = new();
    private readonly ObservableCollection<SearchProductsFormViewModel> _categoriesHeaders = new();
    
    protected override int LayoutId => Resource.Layout.fragment_search_products_form;
    
    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        
        var searchingSticker = view.RequireView<ViewGroup>(Resource.Id.catalogSearchingSticker);
        var noResult = view.RequireView<ViewGroup>(Resource.Id.noResultLayout);
        var searchView = view.RequireView<SearchView>(Resource.Id.catalogSearchView);
        var cancelButton = view.RequireView<TextView>(Resource.Id.cancelButton);
        _contentRecycler = view.RequireView<RecyclerView>(Resource.Id.catalogSearchRecycler);
        
        // Only Searching and NoResult have views mapped here. The current state comes from
        // ViewModel.State through the binding further down.
        var visibilitySwitch = new VisibilitySwitch<SearchProductsFormViewModel.VisualState>(default)
        {
            { SearchProductsFormViewModel.VisualState.Searching, new View[] { searchingSticker } },
            { SearchProductsFormViewModel.VisualState.NoResult, new View[] { noResult } },
        };

        // DisposableDelegate pairs the handler with its removal, so the handler is detached when
        // the view is destroyed. Marking the submit as handled and hiding the keyboard both happen
        // before the search is triggered.
        searchView.QueryTextSubmit += new DisposableDelegate<EventHandler<SearchView.QueryTextSubmitEventArgs>>(
            (_, args) =>
            {
                args.Handled = true;
                Activity!.HideKeyboard();
                ViewModel.SearchCommand.Trigger();
            },
            d => searchView.QueryTextSubmit -= d).AutoDisposeOnDestroy(ViewLifecycleOwner);
        searchView.QueryTextChange += new DisposableDelegate<EventHandler<SearchView.QueryTextChangeEventArgs>>(
            (_, args) =>
            {
                // A null NewText becomes an empty string, so this handler never writes null into
                // SearchQuery.
                ViewModel.SearchQuery = args.NewText ?? "";
            },
            d => searchView.QueryTextChange -= d).AutoDisposeOnDestroy(ViewLifecycleOwner);
        
        cancelButton.Text = ViewModel.CancelText;

        // The order in which these adapters are passed to the ConcatAdapter sets the on-screen
        // section order: autofill, history header, history, popular header, popular, category
        // header, categories.
        var autofillAdapter = new ObservableRecyclerAdapter<SearchAutofillItemViewModel, CachingViewHolder>
        {
            DataSource = ViewModel.Autofills,
            CellLayoutId = Resource.Layout.catalog_autofill_item,
            BindViewHolderDelegate = OnBindAutofill,
        };
        
        var headerAdapter = new ObservableRecyclerAdapter<SearchProductsFormViewModel, CachingViewHolder>
        {
            DataSource = _historyHeaders,
            CellLayoutId = Resource.Layout.catalog_history_header_item,
            BindViewHolderDelegate = OnBindHistoryHeader,
        };
        var historyAdapter = new ObservableRecyclerAdapter<SearchFormHistoryItemViewModel, CachingViewHolder>
        {
            DataSource = ViewModel.QueryHistory,
            CellLayoutId = Resource.Layout.catalog_history_item,
            BindViewHolderDelegate = OnBindHistoryEntry,
        };
        
        var popularHeaderAdapter = new ObservableRecyclerAdapter<SearchProductsFormViewModel, CachingViewHolder>
        {
            DataSource = _popularsHeaders,
            CellLayoutId = Resource.Layout.catalog_title_only_item,
            BindViewHolderDelegate = OnBindPopularHeader,
        };
        var popularsAdapter = new ObservableRecyclerAdapter<SearchTextRecomItemViewModel, CachingViewHolder>
        {
            DataSource = ViewModel.PopularRecoms,
            CellLayoutId = Resource.Layout.catalog_popular_entry_item,
            BindViewHolderDelegate = OnBindPopular,
        };
        
        // The category header binds nothing per row, so its layout is shown exactly as inflated.
        var categoryHeaderAdapter = new ObservableRecyclerAdapter<SearchProductsFormViewModel, CachingViewHolder>
        {
            DataSource = _categoriesHeaders,
            CellLayoutId = Resource.Layout.catalog_category_header_item,
            BindViewHolderDelegate = (_, _, _, _) => { },
        };
        var categoriesAdapter = new ObservableRecyclerAdapter<SearchCategoryRecomItemViewModel, CachingViewHolder>
        {
            DataSource = ViewModel.CategoryRecoms,
            CellLayoutId = Resource.Layout.catalog_category_entry_item,
            BindViewHolderDelegate = OnBindCategory,
        };
        
        // FlexboxLayoutManager lays rows out in wrapping lines, so narrow items can sit side by
        // side instead of one per line.
        _contentRecycler!.SetLayoutManager(new FlexboxLayoutManager(Context));
        _contentRecycler.SetAdapter(new ConcatAdapter(autofillAdapter, headerAdapter, historyAdapter, popularHeaderAdapter, popularsAdapter, categoryHeaderAdapter, categoriesAdapter));

        // The method-call entries run again whenever the view-model values they read change. That
        // is how section headers appear and disappear as the availability flags flip. The last
        // entry wires the cancel click to CloseCommand.
        new EBinding
        {
            () => visibilitySwitch.SwitchState(ViewModel.State),
            () => historyAdapter.DataSource == ViewModel.QueryHistory,
            () => OnQueryHistoryAvailableChanged(ViewModel.QueryHistoryAvailable),
            () => OnPopularRecomsAvailableChanged(ViewModel.PopularRecomsAvailable),
            () => OnCategoryRecomsAvailableChanged(ViewModel.CategoryRecomsAvailable),
            { cancelButton, nameof(TextView.Click), ViewModel.CloseCommand.Trigger },
        }.AutoDisposeOnDestroy(ViewLifecycleOwner);

        // Pushes SearchQuery back into the search box. StartWith applies the current value once at
        // setup. The inequality check skips text the box already shows, which stops the
        // QueryTextChange handler above from feeding the same value back in a loop. Passing false
        // means setting the text does not submit a search.
        ViewModel
           .OnPropertyChanges(x => x.SearchQuery)
           .StartWith(ViewModel.SearchQuery)
           .Subscribe(x =>
                      {
                          if (x != searchView.Query)
                              searchView.SetQuery(x, false);
                      }).AutoDisposeOnDestroy(ViewLifecycleOwner);
        
        // Cancel and back both land here, hiding the keyboard before popping the screen.
        // CloseParentCommand pops without touching the keyboard.
        ViewModel.CloseCommand.SafeSubscribe(_ =>
        {
            Activity!.HideKeyboard();
            this.PopBackStackAsync().SafeFireAndForget();
        }, ViewLifecycleOwner);
        ViewModel.CloseParentCommand.SafeSubscribe(_ => this.PopBackStackAsync().SafeFireAndForget(), ViewLifecycleOwner);
        
        // Expanding the search view and requesting focus makes it ready for typing as soon as the
        // screen opens.
        searchView.Iconified = false;
        searchView.RequestFocus();
        
        // GlobalLayout fires on every layout pass, so this listener keeps the recycler padding in
        // step with the keyboard. The back-press callback, scoped to the view lifecycle, routes
        // system back through CloseCommand so it behaves like the cancel button.
        View!.ViewTreeObserver!.GlobalLayout += new DisposableDelegate<EventHandler>(
            OnGlobalLayout,
            h => View!.ViewTreeObserver!.GlobalLayout -= h).AutoDisposeOnDestroy(ViewLifecycleOwner);
        ((global::AndroidX.Activity.ComponentActivity)Activity!).OnBackPressedDispatcher.AddCallback(ViewLifecycleOwner, () => ViewModel.CloseCommand.Trigger());
    }
    
    private void OnQueryHistoryAvailableChanged(bool queryHistoryAvailable)
    {
        AddOrClearHeaderList(queryHistoryAvailable, _historyHeaders);
    }
    
    private void OnPopularRecomsAvailableChanged(bool popularRecomsAvailable)
    {
        AddOrClearHeaderList(popularRecomsAvailable, _popularsHeaders);
    }

    private void OnCategoryRecomsAvailableChanged(bool categoryRecomsAvailable)
    {
        AddOrClearHeaderList(categoryRecomsAvailable, _categoriesHeaders);
    }

    /// <summary>
    /// Clearing first keeps the list at one item at most. Two calls with true leave one entry, and
    /// a call with false leaves it empty, which the header adapter renders as no row.
    /// </summary>
    private void AddOrClearHeaderList(bool add, ObservableCollection<SearchProductsFormViewModel> list)
    {
        list.Clear();
        if(add)
        {
            list.Add(ViewModel);
        }
    }

    private void OnGlobalLayout(object? sender, EventArgs e)
    { 
        // The margin is written only when it differs. Reassigning LayoutParameters requests
        // another layout pass, which would fire GlobalLayout again, so this check is what ends the
        // cycle.
        void SetRecyclerBottomMarginTo(View to, int margin)
        {
            if(to.LayoutParameters is ViewGroup.MarginLayoutParams lp && lp.BottomMargin != margin)
            {
                lp.BottomMargin = margin;
                to.LayoutParameters = lp;
            }
        }
        // The listener can fire while the view or recycler is not available, so it does nothing
        // then.
        if(View == null || _contentRecycler == null)
        {
            return;
        }
        var outRect = new Rect();
        View.GetWindowVisibleDisplayFrame(outRect);
        // Example: a view height of 2000 and a visible frame height of 1200 give an 800 margin.
        // When the frame is at least as tall as the view, the margin resets to 0.
        SetRecyclerBottomMarginTo(_contentRecycler, View.Height > outRect.Height() ? View.Height - outRect.Height() : 0 );
    }

    /// <summary>
    /// Row bindings go into the disposables the adapter supplies for this bind, so they can be
    /// released with the row instead of living as long as the fragment.
    /// </summary>
    private void OnBindAutofill(CachingViewHolder viewHolder, SearchAutofillItemViewModel itemViewModel, int index, System.Reactive.Disposables.CompositeDisposable disposables)
    {
        var title = viewHolder.RequireCachedView<TextView>(Resource.Id.itemTitle);
        
        new EBinding
        {
            () => title.Text == itemViewModel.Text,
            { viewHolder.ItemView, nameof(View.Click), () => ViewModel.SelectAutofillItemCommand.Trigger(itemViewModel) },
        }.AddTo(disposables);
    }

    private void OnBindHistoryHeader(CachingViewHolder viewHolder, SearchProductsFormViewModel itemViewModel, int index, System.Reactive.Disposables.CompositeDisposable disposables)
    {
        var title = viewHolder.RequireCachedView<TextView>(Resource.Id.historyTitle);
        var clearButton = viewHolder.RequireCachedView<TextView>(Resource.Id.historyClearButton);
        
        // The texts come from the fragment's ViewModel while the clear action uses itemViewModel.
        // Both are the same object, because the header list only ever holds ViewModel.
        title.Text = ViewModel.HistoryTitle;
        clearButton.Text = ViewModel.ClearText;
        
        new EBinding
        {
            { clearButton, nameof(View.Click), itemViewModel.ClearHistoryCommand.Trigger },
        }.AddTo(disposables);
    }

    private void OnBindHistoryEntry(CachingViewHolder viewHolder, SearchFormHistoryItemViewModel itemViewModel, int index, System.Reactive.Disposables.CompositeDisposable disposables)
    {
        var title = viewHolder.RequireCachedView<TextView>(Resource.Id.itemTitle);
        var removeButton = viewHolder.RequireCachedView<View>(Resource.Id.removeButton);
        
        new EBinding
        {
            () => title.SetBoldSpan(Context!, itemViewModel.Text, ViewModel.SearchQuery),
            { viewHolder.ItemView, nameof(View.Click), () => ViewModel.SelectHistoryItemCommand.Trigger(itemViewModel) },
            { removeButton, nameof(View.Click), () => ViewModel.ClearHistoryItemCommand.Trigger(itemViewModel) },
        }.AddTo(disposables);
    }
    
    private void OnBindPopularHeader(CachingViewHolder viewHolder, SearchProductsFormViewModel itemViewModel, int index, System.Reactive.Disposables.CompositeDisposable disposables)
    {
        var title = viewHolder.RequireCachedView<TextView>(Resource.Id.itemTitle);
        
        new EBinding
        {
            () => title.Text == itemViewModel.RecommendationsTitle,
        }.AddTo(disposables);
    }

    private void OnBindPopular(CachingViewHolder viewHolder, SearchTextRecomItemViewModel itemViewModel, int index, System.Reactive.Disposables.CompositeDisposable disposables)
    {
        var title = viewHolder.RequireCachedView<TextView>(Resource.Id.itemTitle);
        
        new EBinding
        {
            () => title.SetBoldSpan(Context!, itemViewModel.Title, ViewModel.SearchQuery),
            { viewHolder.ItemView, nameof(View.Click), () => ViewModel.SelectRecomTextItemCommand.Trigger(itemViewModel) },
        }.AddTo(disposables);
    }
    
    private void OnBindCategory(CachingViewHolder viewHolder, SearchCategoryRecomItemViewModel itemViewModel, int index, System.Reactive.Disposables.CompositeDisposable disposables)
    {
        var title = viewHolder.RequireCachedView<TextView>(Resource.Id.itemTitle);
        // Category rows bind both a query-aware title and a plain description. A click selects the
        // category through the view model.
        var description = viewHolder.RequireCachedView<TextView>(Resource.Id.itemDescription);
        
        new EBinding
        {
            () => title.SetBoldSpan(Context!, itemViewModel.Title, ViewModel.SearchQuery),
            () => description.Text == itemViewModel.Description,
            { viewHolder.ItemView, nameof(View.Click), () => ViewModel.SelectRecomCategoryItemCommand.Trigger(itemViewModel) },
        }.AddTo(disposables);
    }
}
