/*
 * Non-cancelable dialog for a connection problem that offers an action and, when the view model
 * allows it, a QR code button. Its view model is built by a factory from the navigation parameter
 * passed to the fragment. A VisibilitySwitch shows either the content or the loading layout,
 * depending on the view model's State. Close and QR code requests arrive as view model commands,
 * are handled on the main thread, and are disposed along with the view lifecycle.
 */
using System;
using System.Reactive.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Lifecycle;
using AsyncAwaitBestPractices;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.Vpn;
using CSharpFunctionalExtensions;
using DryIoc;
using VisibilitySwitch;
using Binding = EBind.EBinding;
using DI = Lanmerio.Common.DependencyInjection.DI;

namespace Lanmerio.Android.Vpn
{
    internal class VpnDialogFragment : BaseDialogFragment<VpnViewModel>
    {
        protected override int LayoutId => Resource.Layout.fragment_vpn_dialog;

        /// <summary>
        /// The base class is given a factory that reads the fragment's VpnViewModel.Parameter; if
        /// the parameter is missing, creating the view model throws ArgumentNullException, so the
        /// dialog must be opened with one.
        /// </summary>
        public VpnDialogFragment(Func<VpnViewModel.Parameter, VpnViewModel> newViewModel) : base(f =>
            newViewModel(f.NavParam<VpnViewModel.Parameter>() ?? throw new ArgumentNullException()))
        {
        }

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Unlike the views below, these two are not null-checked here and are forced non-null
            // when added to the switch.
            var mainLayout = view.FindViewById(Resource.Id.layout_container);
            var progressLayout = view.FindViewById(Resource.Id.layout_progress);
            var icon = view.FindViewById<ImageView>(Resource.Id.icon) ?? throw new NullReferenceException("icon");
            var message = view.FindViewById<TextView>(Resource.Id.message) ?? throw new NullReferenceException("message");
            var actionButton = view.FindViewById<Button>(Resource.Id.action_button) ?? throw new NullReferenceException("action_button");
            var qrCodeButton = view.FindViewById<Button>(Resource.Id.qr_code_button) ?? throw new NullReferenceException("qr_code_button");
            
            // These texts are set once and are not bound, so later changes in the view model do
            // not reach the views.
            message.Text = ViewModel.Message;
            actionButton.Text = ViewModel.ButtonText;
            qrCodeButton.Text = ViewModel.QRCodeButtonText;
            
            icon.SetImageResource(Resource.Drawable.no_connection);
            qrCodeButton.Visibility = Converter.BoolToVisible(ViewModel.IsQRCodeButtonVisible);
            
            // Back presses and outside taps do not dismiss the dialog; OnCloseCommand is the only
            // way it closes here.
            Cancelable = false;
            
            // Starts on the current State; each registered view is shown only for its own state.
            var viewSwitch = new VisibilitySwitch<VpnViewModel.VisualState>(ViewModel.State);
            viewSwitch.Add(VpnViewModel.VisualState.Content, mainLayout!);
            viewSwitch.Add(VpnViewModel.VisualState.LoadingIndicator, progressLayout!);
            
            // Re-switches the visible layout when State changes; the QR button click only triggers
            // the command, which is handled by the subscription further down.
            new Binding
                {
                    () => viewSwitch.SwitchState(ViewModel.State),
                    { actionButton, nameof(actionButton.Click), ViewModel.OnActionClick },
                    { qrCodeButton, nameof(qrCodeButton.Click), ViewModel.OpenQRCodeCommand.Trigger },
                }
                .AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);
            
            // Dismissal touches the UI, so the command is observed on the main thread.
            ViewModel.OnCloseCommand
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(_ => OnClose())
                .AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);
            
            ViewModel.OpenQRCodeCommand
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(_ => OnQRCode())
                .AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);
        }

        private void OnClose()
        {
            // The dismissal is not awaited; SafeFireAndForget keeps its exceptions from escaping.
            this.DismissAsync().SafeFireAndForget();
        }
        
        private void OnQRCode()
        {
            // Shown through ParentFragmentManager, so the card opens in the manager that hosts
            // this dialog rather than as a child of it.
            var loyaltyCardPdf417PortraitFragment = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<LoyaltyCardPdf417PortraitFragment>();
            loyaltyCardPdf417PortraitFragment.Show(ParentFragmentManager, loyaltyCardPdf417PortraitFragment.Tag);
        }
    }
}
