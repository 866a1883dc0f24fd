/*
 * Shows a bottom sheet confirming that loyalty points went to charity, filling its labels from a
 * view model built from the fragment's navigation parameter. Taps on the close icon or the
 * continue button, and any dismissal of the sheet, are passed to the view model's
 * OnCloseButtonSelected. The fragment acts only when the view model's CloseCommand emits. OnClose
 * then dismisses the sheet and returns ResultCanceled, and the _isClosing flag keeps that from
 * running twice.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.AccomplishedTransfer;
using Google.Android.Material.Button;
using System.Reactive;

namespace Lanmerio.Android.LoyaltyProgram.PointsTransfer;

internal class LoyaltyPointsSentToCharityFragment : BaseBottomSheetDialogFragment<LoyaltyPointsSentToCharityViewModel>
{
    /// <summary>
    /// The base class receives a function of the fragment that reads its required navigation
    /// parameter and passes it to the injected factory to build the view model.
    /// </summary>
    public LoyaltyPointsSentToCharityFragment(Func<LoyaltyPointsSentToCharityNavigationParameter, LoyaltyPointsSentToCharityViewModel> newViewModel)
        : base(thisFragment => newViewModel(thisFragment.RequireNavParam<LoyaltyPointsSentToCharityNavigationParameter>()))
    { }

    protected override int LayoutId => Resource.Layout.fragment_success_charity_sent;

    public override int Theme => Resource.Style.Base_Theme_AppCompat_DarkActionBar_ActionModeStyle;

    /// <summary>
    /// False until the first CloseCommand notification is handled and never reset afterwards, so
    /// the fragment closes at most once.
    /// </summary>
    private bool _isClosing;

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var titleLabel = view.FindViewById<TextView>(Resource.Id.title);
        var closeIcon = view.FindViewById<ImageView>(Resource.Id.close);
        var operationTitle = view.FindViewById<TextView>(Resource.Id.operationTitle);
        var description = view.FindViewById<TextView>(Resource.Id.description);
        var continueButton = view.FindViewById<MaterialButton>(Resource.Id.continue_);

        titleLabel.Text = ViewModel.TitleLabel;
        operationTitle.Text = ViewModel.OperationTitle;
        description.Text = ViewModel.Description;

        continueButton.Text = ViewModel.ContinueButtonText;

        // Both controls map to the same view model action, and the binding is tied to the view
        // lifecycle owner.
        var binding = new EBind.EBinding();
        binding.Add(closeIcon, nameof(closeIcon.Click), new Action(ViewModel.OnCloseButtonSelected));
        binding.Add(continueButton, nameof(continueButton.Click), new Action(ViewModel.OnCloseButtonSelected));
        binding.AutoDisposeOnDestroy(ViewLifecycleOwner);

        ViewModel.CloseCommand.SafeSubscribe(OnClose, ViewLifecycleOwner);
    }

    /// <summary>
    /// Dismissing the sheet by other means, for example a swipe, also goes through the view model;
    /// its close command then dismisses the fragment and reports the result once.
    /// </summary>
    public override void OnDismiss(IDialogInterface dialog)
    {
        if (!_isClosing)
        {
            ViewModel.OnCloseButtonSelected();
        }
    }

    private void OnClose(Unit _)
    {
        if (_isClosing)
        {
            return;
        }
        // The flag is raised before Dismiss because dismissing calls back into OnDismiss, which
        // would otherwise send a second close request to the view model.
        _isClosing = true;
        Dismiss();
        // ResultCanceled is the only result code this fragment returns.
        this.ReturnResult(global::Android.App.Activity.ResultCanceled);
    }
}
