/*
 * Shows a bottom-sheet dialog that lists filter options with counts and tick boxes, plus apply,
 * close and clear buttons. The buttons' click events go straight to view model handlers. Each
 * row's checkbox is bound to that item's Selected value. Dismissal is driven by the view model's
 * CloseDialogCommand.
 */
using Lanmerio.Common.Extensions;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Products.ViewModels;
using CSharpFunctionalExtensions;
using EBind;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.Card;
using SkiaSharp;
using System;
using Lanmerio.Common.Ecom.Products.ViewModels.Filters;
using System.Reactive.Disposables;

namespace Lanmerio.Android.Catalog;

internal class ProductsFiltersDialogFragment : BaseBottomSheetDialogFragment<ProductsFilterViewModel>
{
    /// <summary>
    /// The view model is created by the factory from the navigation token this fragment requires.
    /// </summary>
    public ProductsFiltersDialogFragment(Func<BrokerToken, ProductsFilterViewModel> newViewModel) : base(
        thisFragment => newViewModel(thisFragment.RequireNavToken()))
    {
    }

    public override int Theme => Resource.Style.BottomSheetDialogTheme;

    protected override int LayoutId => Resource.Layout.fragment_products_filters_dialog;

    public override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // Subscribed in OnCreate with the fragment itself as lifecycle owner, so it lasts for the
        // fragment and not just one view.
        ViewModel.CloseDialogCommand
            .SafeSubscribe(_ => Dismiss(), this);
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var titleText = view.FindViewById<TextView>(Resource.Id.title_text);
        var closeButton = view.FindViewById<TextView>(Resource.Id.close_button);
        var filterItems = view.FindViewById<RecyclerView>(Resource.Id.filter_items);
        var applyButton = view.FindViewById<Button>(Resource.Id.apply_button);
        var clearButton = view.FindViewById<TextView>(Resource.Id.clear_button);

        titleText.Text = ViewModel.Title;
        applyButton.Text = ViewModel.ApplyButtonTitle;
        closeButton.Text = ViewModel.CloseButtonTitle;
        clearButton.Text = ViewModel.ClearButtonTitle;

        // Each ProductsFilterItemViewModel in FilterOptions becomes a row drawn by
        // BindFilterOption.
        var filteringAdapter = new ObservableRecyclerAdapter<ProductsFilterItemViewModel, CachingViewHolder>
        {
            CellLayoutId = Resource.Layout.item_filter,
            BindViewHolderDelegate = BindFilterOption,
            DataSource = ViewModel.FilterOptions
        };

        filterItems.SetAdapter(filteringAdapter);

        // The click events are wired to view model handlers; the binding is released with the view
        // lifecycle.
        new EBinding()
            .Add(applyButton, nameof(applyButton.Click), ViewModel.ApplyButtonClick)
            .Add(closeButton, nameof(closeButton.Click), ViewModel.CloseButtonClick)
            .Add(clearButton, nameof(clearButton.Click), ViewModel.ClearButtonClick)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    /// <summary>
    /// Runs for each bound row; the binding is added to the given disposable so it ends with this
    /// bind.
    /// </summary>
    private void BindFilterOption(CachingViewHolder vh, ProductsFilterItemViewModel item, int index, CompositeDisposable disposable)
    {
        var checkbox = vh.FindCachedView<AndroidX.AppCompat.Widget.AppCompatCheckBox>(Resource.Id.checkbox);
        var countView = vh.FindCachedView<TextView>(Resource.Id.item_count);

        checkbox.Text = item.Title;
        // Count is turned into text here, so a zero count is shown as "0".
        countView.Text = item.Count.ToString();

        // A tap anywhere on the row flips the checkbox, and the next binding links
        // checkbox.Checked with item.Selected.
        new EBinding()
            .Add(vh.ItemView, nameof(View.Click), () => checkbox.Toggle())
            .Add(() => checkbox.Checked == item.Selected)
            .AddTo(disposable);
    }
}
