/*
 * Shows a bottom-sheet dialog where the user can tick several options of one product filter, with
 * search, reset, apply and close controls. OnViewCreated fills the fixed texts, gives the view
 * model's Options to a recycler adapter and binds the buttons and search text. OnBind ties each
 * row to the shared SelectedItemCodes and SearchQuery. The dialog is dismissed only through the
 * view model's CloseCommand.
 */
using System.Threading.Tasks;
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Products.ViewModels.Filters;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using CSharpFunctionalExtensions;
using EBind;
using Google.Android.Material.BottomSheet;
using System.Reactive.Linq;

namespace Lanmerio.Android.Catalog;

internal sealed class ProductsFilterMulticheckFragment : BaseDialogFragment<ProductMultiCheckFilterViewModel>
{
    /// <summary>
    /// The view model is built by the factory from the navigation token this fragment requires, so
    /// the fragment must be opened with one.
    /// </summary>
    public ProductsFilterMulticheckFragment(Func<BrokerToken, ProductMultiCheckFilterViewModel> newViewModel) : base(thisFragment =>
        newViewModel(thisFragment.RequireNavToken()))
    {
    }

    public override int Theme => Resource.Style.BottomSheetDialogTheme;
    protected override int LayoutId => Resource.Layout.fragment_products_filter;

    public override Dialog OnCreateDialog(Bundle? savedInstanceState)
    {
        var dialog = base.OnCreateDialog(savedInstanceState);
        // AdjustResize shrinks the window when the keyboard opens for the search field, so the
        // list and apply button stay reachable.
        dialog.Window?.SetSoftInputMode(SoftInput.AdjustResize);
        return dialog;
    }
    
    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var title = view.RequireView<TextView>(Resource.Id.title);
        var closeButton = view.RequireView<ImageView>(Resource.Id.back_button);
        var resetButton = view.RequireView<TextView>(Resource.Id.reset_button);
        var searchView = view.RequireView<AndroidX.AppCompat.Widget.SearchView>(Resource.Id.search_view);
        var searchViewText = searchView.RequireView<EditText>(Resource.Id.search_src_text);
        var optionsList = view.RequireView<RecyclerView>(Resource.Id.recycler_options);
        var applyButton = view.RequireView<Button>(Resource.Id.apply_button);
        var notFoundText = view.RequireView<TextView>(Resource.Id.not_found_text);

        // OnBind draws each item of ViewModel.Options; the binding below repoints DataSource if
        // the view model replaces that collection.
        var adapter = new ObservableRecyclerAdapter<ProductMultiCheckFilterViewModel.MultiCheckItemViewModel, CachingViewHolder>
        {
            CellLayoutId = Resource.Layout.list_item_filter_multicheck, DataSource = ViewModel.Options,
            BindViewHolderDelegate = OnBind
        };
        
        optionsList.SetLayoutManager(new LinearLayoutManager(Context));
        optionsList.SetAdapter(adapter);

        searchView.QueryHint = ViewModel.SearchPlaceholder;
        
        title.Text = ViewModel.Title;
        resetButton.Text = ViewModel.ResetText;
        applyButton.Text = ViewModel.ApplyText;
        notFoundText.Text = ViewModel.NotFoundText;

        new EBinding()
            .Add(() => adapter.DataSource == ViewModel.Options)

            .Add(() => notFoundText.Visibility == ViewModel.NotFound.ToVisibility())
            
            .Add(closeButton, nameof(View.Click), () => ViewModel.CloseCommand.Trigger())
            .Add(resetButton, nameof(View.Click), () => ViewModel.ClearOptionsCommand.Trigger())
            .Add(applyButton, nameof(View.Click), () => ViewModel.ApplyCommand.Trigger())

            .Add(EqualityFlag.IdentityIsEquality)
            .Add(() => searchViewText.Text == ViewModel.SearchQuery)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);

        // Both the close button and the view model itself close the dialog through this
        // subscription, which ends with the view lifecycle.
        ViewModel.CloseCommand.SafeSubscribe(_ => Dismiss(), ViewLifecycleOwner);
    }

    /// <summary>
    /// Runs on every row bind; each subscription goes into the given disposable so it is released
    /// with this binding rather than outliving a reused holder.
    /// </summary>
    private void OnBind(CachingViewHolder vh, ProductMultiCheckFilterViewModel.MultiCheckItemViewModel vm, int position, System.Reactive.Disposables.CompositeDisposable disposable)
    {
        var checkbox = vh.RequireCachedView<CheckBox>(Resource.Id.checkbox);
        var count = vh.RequireCachedView<TextView>(Resource.Id.count_text);
        var unavailable = vh.RequireCachedView<View>(Resource.Id.blocked_overlay);

        unavailable.Visibility = vm.Option.Disabled.ToVisibility();

        count.Text = vm.Count;
        
        // The checkbox state is derived, not stored: it is recomputed from SelectedItemCodes at
        // bind time and after every change, on the main thread because it touches a view. With
        // codes {A, C}, rows A and C are checked and B is cleared.
        ViewModel.SelectedItemCodes
            .CollectionChangedAsObservable()
            .ObserveOn(MainThread.Scheduler)
            .StartWithDefault()
            .Subscribe(_ => checkbox.Checked = ViewModel.SelectedItemCodes.Contains(vm.Option.Code))
            .AddTo(disposable);
        
        // At bind and on each SearchQuery change the title is redrawn with the matching text in
        // bold.
        ViewModel.OnPropertyChanges(x => x.SearchQuery)
            .StartWithDefault()
            .PerformDebouncingTask(Task (_) =>
            {
                checkbox.SetBoldSpan(Context, vm.Title, ViewModel.SearchQuery);
                return Task.CompletedTask;
            })
            .Subscribe()
            .AddTo(disposable);
        
        // The whole row is the tap target; the checkbox only shows the outcome through
        // SelectedItemCodes.
        new EBinding()
            .Add(vh.ItemView, nameof(View.Click), () => ViewModel.ToggleOptionCommand.Trigger(vm))
            .AddTo(disposable);
    }
}
