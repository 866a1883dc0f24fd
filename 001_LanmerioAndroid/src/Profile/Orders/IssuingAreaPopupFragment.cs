/*
 * Shows a bottom-sheet popup with a store's name, address, description and up to two photos, and
 * asks the user to confirm. The view model comes from a factory that reads the fragment's
 * navigation parameter, and the view model's texts and images fill the layout in OnViewCreated.
 * Tapping OK starts the view model's async confirmation. A success signal opens
 * AlreadyBringingPopupFragment and closes this popup, and an error signal only closes it. Tapping
 * a photo opens a zoomable slider.
 */
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiExtensions;
using Lanmerio.Android.Controls.ZoomableImageSlider;
using Lanmerio.Android.Drive;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Profile.Orders;
using AsyncAwaitBestPractices;
using Microsoft.Maui.ApplicationModel;
using Android.Widget;
using Lanmerio.Common.Extensions;
using Google.Android.Material.BottomSheet;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AndroidX.CardView.Widget;
using AndroidX.ConstraintLayout.Widget;
using Android.Util;

namespace Lanmerio.Android.Profile.Orders;

internal class IssuingAreaPopupFragment : BaseBottomSheetDialogFragment<IssuingAreaViewModel>
{
    FragmentFactory _fragmentFactory;

    OneTwoImages _oneTwoImages = new OneTwoImages();

    /// <summary>
    /// The base class gets a factory, not a view model, and the factory reads an
    /// IssuingAreaViewModel.Parameter from the fragment itself, so that navigation parameter must
    /// be attached before the view model is created.
    /// </summary>
    public IssuingAreaPopupFragment
    (
        Func<IssuingAreaViewModel.Parameter, IssuingAreaViewModel> newViewModel,
        FragmentFactory fragmentFactory)
        : base(thisFragment => newViewModel(thisFragment.RequireNavParam<IssuingAreaViewModel.Parameter>()))
    {
        _fragmentFactory = fragmentFactory;
    }

    protected override int LayoutId => Resource.Layout.fragment_issuing_area_popup;

    public override int Theme => Resource.Style.AppBottomSheetDialogTheme;

    public override void OnViewCreated(View view, global::Android.OS.Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var okButton = view.FindViewById<Button>(Resource.Id.issuing_area_ok_button);
        var cancelButton = view.FindViewById<Button>(Resource.Id.issuing_area_cancel_button);
        view.FindViewById<TextView>(Resource.Id.issuing_area_title).Text = ViewModel.Title;
        view.FindViewById<TextView>(Resource.Id.issuing_area_store_name).Text = ViewModel.StoreName;
        view.FindViewById<TextView>(Resource.Id.issuing_area_store_address).Text = ViewModel.StoreAddress;
        view.FindViewById<TextView>(Resource.Id.issuing_area_store_description).Text = ViewModel.StoreDesc;
        okButton.Text = ViewModel.YesButtonText;
        cancelButton.Text = ViewModel.CancelButtonText;

        // FindAllViewsById must run before Setup, because Setup only changes the visibility of
        // views the first call looked up.
        _oneTwoImages.FindAllViewsById(view);
        _oneTwoImages.Setup(ViewModel.Images, ViewLifecycleOwner, OpenImageViewerFragment);

        // Both subscriptions end with ViewLifecycleOwner, so a signal that arrives after the view
        // is destroyed is not handled.
        ViewModel.OnAnswerYes.SafeSubscribe(RepositoryHandler, ViewLifecycleOwner);
        ViewModel.OnAnswerError.SafeSubscribe(CancelHandler, ViewLifecycleOwner);
        new EBind.EBinding
        {
            { okButton, nameof(View.Click), OkButtonClick },
            { cancelButton, nameof(View.Click), Dismiss }
        }.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    /// <summary>
    /// The slider gets every image of the view model and opens at the tapped index, for example 1
    /// for the second of two photos. It is shown on ChildFragmentManager, so it belongs to this
    /// popup.
    /// </summary>
    void OpenImageViewerFragment(int i)
    {
        var fragment = _fragmentFactory.Instantiate<ZoomableImageSliderFragment>();
        fragment.ImageItemViewModels.AddRange(ViewModel.Images.Select(x => new ImageItemViewModel(x)));
        fragment.CurrentIndex = i;
        fragment.Show(ChildFragmentManager, null);
    }

    void OkButtonClick()
    {
        // The call is not awaited, and its outcome comes back only through OnAnswerYes or
        // OnAnswerError.
        ViewModel.OnYesButtonClicked().SafeFireAndForget();
    }

    void RepositoryHandler(System.Reactive.Unit obj)
    {
        // If the current activity is not an AppCompatActivity, nothing happens and this popup
        // stays open. The follow-up popup goes on the activity's fragment manager because this
        // popup is dismissed right after.
        if (Platform.CurrentActivity is AppCompatActivity activity)
        {
            var alreadyBringingPopupFragment = _fragmentFactory.Instantiate<AlreadyBringingPopupFragment>();
            alreadyBringingPopupFragment.Show(activity.SupportFragmentManager, null);
            alreadyBringingPopupFragment.NavigateToOrders = NavigateToOrders;
            Dismiss();
        }
    }

    void CancelHandler(System.Reactive.Unit obj)
    {
        Dismiss();
    }

    /// <summary>
    /// This callback is passed on to the follow-up popup and stays null unless the caller assigns
    /// it.
    /// </summary>
    public Action NavigateToOrders;
}
