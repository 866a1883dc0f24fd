/*
 * Shows a full-screen bottom sheet that lists the shops in the view model's AvailableShops, with
 * the view model's title and a close button. The view model is built in the base constructor from
 * the navigation parameter carried by this fragment. Closing is routed through the view model: the
 * close button only triggers CloseCommand, and a subscription made in OnCreate performs the
 * Dismiss. Each shop row hides any field whose value is null or empty, so rows shrink to the data
 * they actually have.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Products.ViewModels;
using EBind;
using static Lanmerio.Android.Extensions.ObservableExtensions;
using static Lanmerio.Android.Extensions.RequireViewExtensions;

namespace Lanmerio.Android.Catalog;

internal sealed class AvailableShopsPopupFragment :
    BaseBottomSheetDialogFragment<AvailableShopsPopupViewModel>
{
    protected override int LayoutId => Resource.Layout.fragment_available_shops_popup;
    protected override bool FullScreen => true;
    public override int Theme => Resource.Style.AppBottomSheetDialogTheme;

    /// <summary>
    /// The base receives a factory that reads the navigation parameter from this fragment, so the
    /// fragment must be created with that parameter or view model creation fails.
    /// </summary>
    public AvailableShopsPopupFragment(
        Func<AvailableShopsPopupViewModel.Parameter, AvailableShopsPopupViewModel> newViewModel)
        : base((thisFragment) => newViewModel(thisFragment.RequireNavParam<AvailableShopsPopupViewModel.Parameter>()))
    {
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // Subscribed against the fragment rather than the view lifecycle, so a CloseCommand
        // triggered from anywhere dismisses the sheet for as long as the fragment lives.
        ViewModel.CloseCommand.SafeSubscribe(_ => Dismiss(), this);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        var viewTitle = view.FindViewById<TextView>(Resource.Id.titleTextView);
        var backButton = view.FindViewById<View>(Resource.Id.bottomClosePopupButton);
        // Rows use layout_item_shop, take their data from ViewModel.AvailableShops, and are filled
        // one at a time by OnBindAvailableShops.
        view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.newRecycleView).SetAdapter(
            new ObservableRecyclerAdapter<AvailableShop, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.layout_item_shop,
                DataSource = ViewModel.AvailableShops,
                BindViewHolderDelegate = OnBindAvailableShops
            });
        viewTitle.Text = ViewModel.Title;

        var binded = new EBinding();
        binded
            .Add(backButton, "Click", () => ViewModel.CloseCommand.Trigger());
        // The binding is disposed with the view lifecycle, so a recreated view registers its own
        // click handler and the old one is released.
        binded.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    /// <summary>
    /// Fills one recycled shop row. Views come from the holder's cache, and every field is reset on
    /// each bind so that nothing from a previously shown shop remains.
    /// </summary>
    void OnBindAvailableShops(
        CachingViewHolder holder,
        AvailableShop availableShop,
        int position,
        CompositeDisposable disposable)
    {
        var nameTextView = holder.RequireCachedView<TextView>(Resource.Id.nameTextView);
        nameTextView.Text = availableShop.Name;
        nameTextView.Visibility = string.IsNullOrEmpty(availableShop.Name) ? ViewStates.Gone : ViewStates.Visible;

        var addressTextView =
            holder.RequireCachedView<TextView>(Resource.Id.addressTextView);
        addressTextView.Text = availableShop.AddressString;
        addressTextView.Visibility =
            string.IsNullOrEmpty(availableShop.AddressString) ? ViewStates.Gone : ViewStates.Visible;

        var clockTextView = holder.RequireCachedView<TextView>(Resource.Id.clockTextView);
        var clockImageView = holder.RequireCachedView<ImageView>(Resource.Id.miniImageClock1);
        clockTextView.Text = availableShop.Working;
        var showBlock = string.IsNullOrEmpty(availableShop.Working) ? ViewStates.Gone : ViewStates.Visible;
        // The clock icon shares the visibility of the working-hours text, so the icon never
        // appears next to an empty line.
        clockTextView.Visibility = clockImageView.Visibility = showBlock;

        var quantityTextView = holder.RequireCachedView<TextView>(Resource.Id.qantityTextView);
        quantityTextView.Text = availableShop.QtyText;
        quantityTextView.Visibility = string.IsNullOrEmpty(availableShop.QtyText) ? ViewStates.Gone : ViewStates.Visible;

        // Both branches set a colour because holders are reused; setting it in only one branch
        // would leave a recycled row with the previous shop's colour.
        if (availableShop.IsLessOrEqualTwo)
        {
            quantityTextView.SetTextColor(Color.ParseColor("#F06400"));
        }
        else
        {
            quantityTextView.SetTextColor(Color.ParseColor("#00854D"));
        }
    }
}
