/*
 * Shows a bottom-sheet dialog where the user picks a single option of one product filter, with
 * search, reset, apply and close controls. OnViewCreated sets the fixed texts, hands Options to a
 * recycler adapter and binds the buttons and search text to the view model. OnBind links every row
 * to the single SelectedItemCode, so rows share one selection. Dismissal runs through the view
 * model's CloseCommand.
 */
using System.Threading.Tasks;
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Products.ViewModels.Filters;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using EBind;
using System.Reactive.Linq;

namespace Lanmerio.Android.Catalog;

internal sealed class ProductsFilterRadioFragment : BaseDialogFragment<ProductRadioFilterViewModel>
{
    /// <summary>
    /// The view model comes from the factory, fed with the navigation token the fragment requires.
    /// </summary>
    public ProductsFilterRadioFragment(Func<BrokerToken, ProductRadioFilterViewModel> newViewModel) : base(
        thisFragment => newViewModel(thisFragment.RequireNavToken()))
    {
    }

    public override int Theme => Resource.Style.BottomSheetDialogTheme;
    protected override int LayoutId => Resource.Layout.fragment_products_filter;

    public override Dialog OnCreateDialog(Bundle? savedInstanceState)
    {
        var dialog = base.OnCreateDialog(savedInstanceState);
        // AdjustResize lets the window shrink for the keyboard while the search field is in use.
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

        // Rows for each item of ViewModel.Options are drawn by OnBind; the binding below keeps
        // DataSource on Options if that collection is replaced.
        var adapter = new ObservableRecyclerAdapter<ProductRadioFilterViewModel.RadioItemViewModel, CachingViewHolder>
        {
            CellLayoutId = Resource.Layout.list_item_filter_radio, DataSource = ViewModel.Options,
            BindViewHolderDelegate = OnBind
        };

        optionsList.SetLayoutManager(new LinearLayoutManager(Context));
        optionsList.SetAdapter(adapter);

        title.Text = ViewModel.Title;
        resetButton.Text = ViewModel.ResetText;
        applyButton.Text = ViewModel.ApplyText;
        notFoundText.Text = ViewModel.NotFoundText;

        new EBinding()
            .Add(() => adapter.DataSource == ViewModel.Options)

            .Add(() => notFoundText.Visibility == ViewModel.NotFound.ToVisibility())

            .Add(closeButton, nameof(View.Click), () => ViewModel.CloseCommand.Trigger())
            .Add(resetButton, nameof(View.Click), () => ViewModel.ClearOptionCommand.Trigger())
            .Add(applyButton, nameof(View.Click), () => ViewModel.ApplyCommand.Trigger())

            .Add(EqualityFlag.IdentityIsEquality)
            .Add(() => searchViewText.Text == ViewModel.SearchQuery)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);

        // Tied to ViewLifecycleOwner so the subscription ends with the view.
        ViewModel.CloseCommand.SafeSubscribe(_ => Dismiss(), ViewLifecycleOwner);
    }

    /// <summary>
    /// Called for every row bind; each subscription is added to the given disposable so it is
    /// released with this binding.
    /// </summary>
    private void OnBind(CachingViewHolder vh, ProductRadioFilterViewModel.RadioItemViewModel vm, int position,
        System.Reactive.Disposables.CompositeDisposable disposable)
    {
        var checkbox = vh.RequireCachedView<CheckBox>(Resource.Id.checkbox);
        var count = vh.RequireCachedView<TextView>(Resource.Id.count_text);
        var unavailable = vh.RequireCachedView<View>(Resource.Id.blocked_overlay);

        unavailable.Visibility = vm.Option.Disabled.ToVisibility();

        count.Text = vm.Count;
        
        // Each row compares its own code to the shared SelectedItemCode at bind time and on every
        // change, so one change unchecks the old row and checks the new one. With code B selected,
        // only row B is checked.
        ViewModel.OnPropertyChanges(x => x.SelectedItemCode)
            .ObserveOn(MainThread.Scheduler)
            .StartWithDefault()
            .Subscribe(_ => checkbox.Checked = ViewModel.SelectedItemCode == vm.Option.Code)
            .AddTo(disposable);

        // On bind and every SearchQuery change the title is redrawn with the matching text in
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

        // A row tap is passed to the view model; the checkbox follows only through
        // SelectedItemCode.
        new EBinding()
            .Add(vh.ItemView, nameof(View.Click), () => ViewModel.ToggleOptionCommand.Trigger(vm))
            .AddTo(disposable);
    }
}
