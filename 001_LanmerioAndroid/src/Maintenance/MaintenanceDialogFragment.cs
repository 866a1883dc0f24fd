/*
 * Shows a non-cancelable dialog for a maintenance or error state, with its texts, button style and
 * QR button visibility taken from a view model built from the navigation parameter. Button clicks
 * go to the view model through EBind bindings. The view model answers on two observables, which
 * are handled on the main thread and either dismiss the dialog or open the loyalty card PDF417
 * fragment. Bindings and subscriptions are tied to the view lifecycle and disposed on its destroy
 * event, so a recreated view gets fresh ones.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.AppConfigError;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.Helpers;
using EBind;
using DryIoc;
using Google.Android.Material.Button;
using System.Reactive.Linq;
using Lifecycle = AndroidX.Lifecycle.Lifecycle;

namespace Lanmerio.Android.Maintenance;

internal class MaintenanceDialogFragment : BaseDialogFragment<MaintenanceViewModel>
{
    protected override int LayoutId => Resource.Layout.fragment_maintenance;

    private ImageView _errorImage;
    private Button _actionButton;

    /// <summary>
    /// The base gets a factory that reads the navigation parameter from this fragment, so the
    /// parameter must already be in the arguments when the base builds the view model.
    /// </summary>
    public MaintenanceDialogFragment(Func<MaintenanceViewModel.Parameter, MaintenanceViewModel> newViewModel) : base(thisFragment => newViewModel(thisFragment.NavParam<MaintenanceViewModel.Parameter>()))
    {
    }

    public override void OnViewCreated(global::Android.Views.View view, global::Android.OS.Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        // Binding view
        _errorImage = (ImageView)view.FindViewById(Resource.Id.iv_error);
        var titleTextView = (TextView)view.FindViewById(Resource.Id.tv_title);
        var messageTextView = (TextView)view.FindViewById(Resource.Id.tv_message);
        _actionButton = (Button)view.FindViewById(Resource.Id.btn_action);
        var qrCodeButton = view.FindViewById<Button>(Resource.Id.btn_qrCode);

        titleTextView.Text = ViewModel.Title;
        messageTextView.Text = ViewModel.Message;
        _actionButton.Text = ViewModel.ButtonText;
        qrCodeButton.Text = ViewModel.QRCodeButtonText;
        // ErrorService gets the dark text appearance and dark background, and every other status
        // gets the maintenance button style. This line and the next test the same condition, so
        // they must change together.
        TextViewCompat.SetTextAppearance(_actionButton,
            ViewModel.Status == MaintenanceType.ErrorService ? Resource.Style.TextAppearance_Maintenance_DarkButtonText : Resource.Style.TextAppearance_Maintenance_ButtonText);
        _actionButton.SetBackgroundResource(ViewModel.Status == MaintenanceType.ErrorService ? Resource.Drawable.dark_rounded_button_background : Resource.Drawable.bg_maintenanceButton);
        qrCodeButton.Visibility = ViewModel.IsQRCodeButtonVisible.BoolToVisible();

        Cancelable = false;

        var binding = new EBinding();
        binding.Add(_actionButton, "Click", ViewModel.OnActionClick);
        binding.Add(qrCodeButton, "Click", ViewModel.OnQRCodeClick);
        binding.AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);

        // Both commands are observed on the main thread because their handlers dismiss or show
        // fragments, which must happen on the UI thread.
        ViewModel.OnCloseCommand
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(_ => OnClose())
            .AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);

        ViewModel.OnQRCodeCommand
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(_ => OnQRCode())
            .AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);
    }

    private void OnClose()
    {
        Dismiss();
    }

    private void OnQRCode()
    {
        // The fragment is resolved from the container and shown on the parent manager, not this
        // dialog's child manager, so it doesn't belong to this dialog.
        var loyaltyCardPdf417PortraitFragment = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<LoyaltyCardPdf417PortraitFragment>();
        loyaltyCardPdf417PortraitFragment.Show(ParentFragmentManager, loyaltyCardPdf417PortraitFragment.Tag);
    }
}
