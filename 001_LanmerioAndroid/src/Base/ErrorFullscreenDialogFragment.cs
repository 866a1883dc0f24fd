/*
 * Shows a full-screen error message whose title, text, button labels and button visibility all
 * come from a view model. The constructor builds that view model from the navigation parameter in
 * the fragment's arguments. Clicks on the OK, QR-code and close controls trigger the view model's
 * commands. The fragment also subscribes to those same commands, so a command fires and the
 * fragment reacts: OK and close dismiss the dialog, and the QR-code button opens a loyalty card
 * fragment. The click bindings and the subscriptions are both tied to the view lifecycle and
 * disposed on its OnDestroy event, so each newly created view starts with only its own bindings.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.Lifecycle;
using Lanmerio.Common.Common;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.Helpers;
using System.Reactive.Linq;

namespace Lanmerio.Android.Base
{
    /// <summary>
    /// Полноэкранное диалоговое окно с сообщением об ошибке
    /// </summary>
    internal class ErrorFullscreenDialogFragment : BaseDialogFragment<ErrorFullscreenViewModel>
    {
        /// <summary>
        /// Создает диалоговое окно
        /// </summary>
        /// <param name="newViewModel">Фабричный метод модели представления</param>
        public ErrorFullscreenDialogFragment(Func<ErrorFullscreenViewModel.Parameter, ErrorFullscreenViewModel> newViewModel)
            : base(fragment => newViewModel(fragment.RequireNavParam<ErrorFullscreenViewModel.Parameter>())) { }

        /// <summary>
        /// Идентификатор макета пользовательского интерфейса
        /// </summary>
        protected override int LayoutId => Resource.Layout.error_fullscreen_dialog_fragment;
        
        /// <inheritdoc/>
        public override void OnViewCreated(View view, global::Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var titleTextView = view.FindViewById<TextView>(Resource.Id.dialogMessageTitle);
            var messageTextView = view.FindViewById<TextView>(Resource.Id.dialogMessageText);
            var okButton = view.FindViewById<Button>(Resource.Id.okButton);
            var qrCodeButton = view.FindViewById<Button>(Resource.Id.verificationCodeButton);
            var closeButton = view.FindViewById<ImageView>(Resource.Id.closeButton);
            titleTextView.Text = ViewModel.Title;
            messageTextView.Text = ViewModel.Message;
            okButton.Text = ViewModel.ButtonText;
            qrCodeButton.Text = ViewModel.QRCodeButtonText;
            // The view model's flags are copied into the views once, when the view is created;
            // BoolToVisible turns each flag into a view state.
            okButton.Visibility = Converter.BoolToVisible(ViewModel.IsActionButtonVisible);
            closeButton.Visibility = Converter.BoolToVisible(ViewModel.IsCloseButtonVisible);
            qrCodeButton.Visibility = Converter.BoolToVisible(ViewModel.IsQRCodeButtonVisible);
            
            new EBind.EBinding
            {
                { okButton, nameof(Button.Click), ViewModel.OnNextCommand.Trigger },
                { qrCodeButton, nameof(Button.Click), ViewModel.OnQRCodeCommand.Trigger },
                { closeButton, nameof(ImageView.Click), ViewModel.OnCloseCommand.Trigger },
            }.AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);
            
            // Observing on MainThread.Scheduler keeps Dismiss and the fragment transaction on the
            // UI thread, whichever thread the command fires on.
            ViewModel.OnCloseCommand.ObserveOn(MainThread.Scheduler).Subscribe(_ => OnClose()).AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);
            ViewModel.OnNextCommand.ObserveOn(MainThread.Scheduler).Subscribe(_ => OnNext()).AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);
            ViewModel.OnQRCodeCommand.ObserveOn(MainThread.Scheduler).Subscribe(_ => OnQRCode()).AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);
        }
        private void OnClose() => Dismiss();
        
        private void OnNext() => Dismiss();
        
        private void OnQRCode()
        {
            // The fragment is resolved from the container rather than injected through a
            // constructor. It is shown through ParentFragmentManager, so it belongs to the same
            // manager as this dialog rather than to this dialog's children.
            var dialogFragment = DryIoc.Resolver.Resolve<LoyaltyProgram.LoyaltyCardPdf417PortraitFragment>(DI.ResolverBecauseConstructorInjectionIsNotPossible);
            dialogFragment.Show(ParentFragmentManager, dialogFragment.Tag);
        }
    }
}
