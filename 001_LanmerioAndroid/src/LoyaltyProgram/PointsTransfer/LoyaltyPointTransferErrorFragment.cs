/*
 * Bottom sheet that reports a failed points transfer. Its view model is built from the navigation
 * parameter stored in the fragment arguments. The title, description and button text are copied in
 * once. Tapping OK calls the view model, and its CloseCommand then dismisses the sheet.
 */
using System;
using System.Reactive.Disposables;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.AccomplishedTransfer;

namespace Lanmerio.Android.LoyaltyProgram.PointsTransfer
{
    /// <summary>
    /// Сообщение об ошибке перевода
    /// </summary>
    internal class LoyaltyPointTransferErrorFragment : BaseBottomSheetDialogFragment<LoyaltyTransferErrorViewModel>
    {
        protected override int LayoutId => Resource.Layout.fragment_loyalty_points_transfer_error;

        public override int Theme => Resource.Style.Theme_Lanmerio_BottomSheetDialog;

        /// <summary>
        /// The parameter is read from Arguments when the base class builds the view model. A caller
        /// must therefore set Arguments from a LoyaltyTransferErrorViewModel.Parameter before
        /// showing the sheet, as the transfer screen does with ToNavBundle.
        /// </summary>
        public LoyaltyPointTransferErrorFragment(
            Func<LoyaltyTransferErrorViewModel.Parameter, LoyaltyTransferErrorViewModel> newViewModel
            ) : base(thisFragment => newViewModel(thisFragment.RequireNavParam<LoyaltyTransferErrorViewModel.Parameter>()))
        {
        }

        public override void OnViewCreated(global::Android.Views.View view, global::Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var titleLabel = view.FindViewById<TextView>(Resource.Id.title)!;
            var descriptionLabel = view.FindViewById<TextView>(Resource.Id.description)!;
            var okButton = view.FindViewById<Google.Android.Material.Button.MaterialButton>(Resource.Id.btn_ok)!;

            titleLabel.Text = ViewModel.Title;
            descriptionLabel.Text = ViewModel.Description;
            okButton.Text = ViewModel.ContinueButtonText;

            var bindings = new EBind.EBinding();

            bindings.Add(okButton, nameof(okButton.Click), ViewModel.OnCloseButtonSelected);

            // The click binding and the close subscription both end with the view lifecycle, so a
            // recreated view gets fresh ones and does not stack handlers.
            bindings.AutoDisposeOnDestroy(this.ViewLifecycleOwner);

            ViewModel.CloseCommand
                .SafeSubscribe(_ => this.Dismiss(), this.ViewLifecycleOwner);
        }
    }
}
