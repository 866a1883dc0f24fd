/*
 * Shows a loyalty card's details screen. OnViewCreated fills the static texts from the view model
 * once. It then registers the card-blocked state, card number and wallet-button expressions with
 * Bind and routes clicks to view model handlers, all tied to ViewLifecycleOwner. View model
 * commands drive navigation: a can't-scan dialog, a rules info page added over this fragment, and
 * a block-options dialog on the activity's manager. Both the system back and the on-screen back
 * button call the view model's OnClose and then pop the parent back stack.
 */
using System;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.InfoPages;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.LoyaltyProgram.ViewModels;
using Google.Android.Material.Button;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.Core.Content;

namespace Lanmerio.Android.LoyaltyProgram;

internal class LoyaltyCardDetailsFragment : BaseToolbarFragment<LoyaltyCardDetailsViewModel>, NestedScrollView.IOnScrollChangeListener
{
    /// <summary>
    /// Creates the can't-scan and block-options dialog fragments shown by the navigation handlers.
    /// </summary>
    private readonly FragmentFactory _fragmentFactory;

    /// <summary>
    /// Assigned in OnViewCreated and only read again by OnScrollChange.
    /// </summary>
    private NestedScrollView _scrollView;
    private View _scrolledLineView;

    public LoyaltyCardDetailsFragment(Func<Fragment, LoyaltyCardDetailsViewModel> newViewModel, FragmentFactory fragmentFactory) :
        base(newViewModel)
    {
        _fragmentFactory = fragmentFactory;
    }

    protected override int LayoutId => Resource.Layout.fragment_loyalty_card_details;

    public override void OnAttach(global::Android.Content.Context context)
    {
        base.OnAttach(context);
        // Passing this fragment as the owner ties the callback to its lifecycle, so system back
        // runs the same close-and-pop path as the toolbar back button.
        RequireActivity().OnBackPressedDispatcher.AddCallback(this, OnBackPressed);
    }

    protected override bool HasNavigationButton() => true;
    
    public override void OnViewCreated(View view, global::Android.OS.Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        
        // Set once here rather than bound, so later changes to ScreenTitle are not shown.
        ToolbarTitle = ViewModel.ScreenTitle;

        View backButton = view.FindViewById<View>(Resource.Id.back_button);
        _scrollView = view.FindViewById<NestedScrollView>(Resource.Id.scroll_view)!;
        _scrolledLineView = view.FindViewById<View>(Resource.Id.scrolled_line)!;
        LoyaltyQrCardView loyaltyQrCardView = view.FindViewById<LoyaltyQrCardView>(Resource.Id.loyalty_qr_card)!;
        LoyaltyInfoBoxView callCenterBoxView = view.FindViewById<LoyaltyInfoBoxView>(Resource.Id.call_center_box_view)!;
        LoyaltyInfoBoxView cantQrCodeScanBoxView = view.FindViewById<LoyaltyInfoBoxView>(Resource.Id.cant_qr_code_scan_box_view)!;
        TextView incomeRulesTitle = view.FindViewById<TextView>(Resource.Id.income_rules_title_label)!;
        TextView incomeRulesLabel = view.FindViewById<TextView>(Resource.Id.income_rules_label)!;
        TextView spendingRulesTitle = view.FindViewById<TextView>(Resource.Id.spending_rules_title_label)!;
        TextView spendingRulesLabel = view.FindViewById<TextView>(Resource.Id.spending_rules_label)!;
        View loyaltyProgramRulesButton = view.FindViewById<View>(Resource.Id.loyalty_program_rules_button)!;
        TextView loyaltyProgramRulesLabel = view.FindViewById<TextView>(Resource.Id.loyalty_program_rules_label)!;
        MaterialButton blockCardButton = view.FindViewById<MaterialButton>(Resource.Id.block_card_button)!;
        CardView incomeRulesCard = view.FindViewById<CardView>(Resource.Id.income_rules_card)!;

        // _scrolledLineView is assigned above before this registration, because OnScrollChange
        // dereferences it on the first scroll event.
        _scrollView.SetOnScrollChangeListener(this);
        
        // These labels are copied once; only the expressions registered with Bind below track view
        // model changes.
        blockCardButton.Text = ViewModel.BlockCardLabel;
        
        callCenterBoxView.TitleLabel.Text = ViewModel.CallCenterPhone;
        callCenterBoxView.DescriptionLabel.Text = ViewModel.CallCenterDescription;

        cantQrCodeScanBoxView.TitleLabel.Text = ViewModel.CantScanQrTitle;
        cantQrCodeScanBoxView.DescriptionLabel.Text = ViewModel.CantScanQrDescription;

        incomeRulesTitle.Text = ViewModel.PointsIncomeRulesTitle;
        incomeRulesLabel.Text = ViewModel.PointsIncomeRules;

        spendingRulesTitle.Text = ViewModel.PointsSpendingRulesTitle;
        spendingRulesLabel.Text = ViewModel.PointsSpendingRules;
        loyaltyProgramRulesLabel.Text = ViewModel.LoyaltyProgramRulesLabel;
        
        // When the card is blocked, the income rules card turns gray instead of accent, the block
        // button is hidden and the QR card title switches via ToggleCardStatus.
        Bind.Add(() => loyaltyQrCardView.IsBlocked == ViewModel.IsCardBlocked)
            .Add(() => incomeRulesCard.SetCardBackgroundColor(ContextCompat.GetColor(Context, ViewModel.IsCardBlocked ? Resource.Color.colorGrayBackground : Resource.Color.colorAccent)))
            .Add(() => ToggleCardStatus(ViewModel.IsCardBlocked, loyaltyQrCardView))
            .Add(() => blockCardButton.SetVisibility(!ViewModel.IsCardBlocked))
            .Add(() => loyaltyQrCardView.CardNumberLabel.Text == ViewModel.CardNumber)
            .Add(() => loyaltyQrCardView.AddToGooglePayButton.Visibility == Converter.BoolToInvisibleVisibility(ViewModel.SaveToWalletEnabled))
            .Add(loyaltyQrCardView.AddToGooglePayButton, nameof(loyaltyQrCardView.AddToGooglePayButton.Click), ViewModel.OnSaveToWalletClick)
            .Add(blockCardButton, nameof(blockCardButton.Click), ViewModel.OnBlockCardSelected)
            
            .Add(callCenterBoxView, nameof(callCenterBoxView.Click), ViewModel.OnCallCenterButtonClick)
            .Add(cantQrCodeScanBoxView, nameof(cantQrCodeScanBoxView.Click), ViewModel.OnCantScanQrButtonClick)
            .Add(loyaltyProgramRulesButton, nameof(loyaltyProgramRulesButton.Click), ViewModel.OnLoyaltyProgramRulesClickAsync)
            .Add(backButton, nameof(backButton.Click), OnBackPressed)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);

        // Subscriptions use ViewLifecycleOwner so handlers stop with the view, not the fragment.
        ViewModel.NavigateToCantScanCommand.SafeSubscribe(OnNavigateToCannotScan, ViewLifecycleOwner);
        ViewModel.NavigateToLoyaltyRulesCommand.SafeSubscribe(OnNavigateToLoyaltyRules, ViewLifecycleOwner);
        ViewModel.NavigateToCardBlockOptionsCommand.SafeSubscribe(OnNavigateToCardBlockOptions, ViewLifecycleOwner);
    }

    /// <summary>
    /// Chooses the QR card title: the blocked-card label when isCardBlocked is true, otherwise the
    /// card-number label.
    /// </summary>
    private void ToggleCardStatus(bool isCardBlocked, LoyaltyQrCardView loyaltyQrCardView)
    {
        loyaltyQrCardView.TitleLabel.Text = isCardBlocked ? ViewModel.CardIsBlockedLabel : ViewModel.CardNumberLabel;
    }

    private void OnBackPressed()
    {
        // The view model is told about the close before the back stack is popped, whichever back
        // path triggered it.
        ViewModel.OnClose();
        ParentFragmentManager.PopBackStack();
    }

    private void OnNavigateToCannotScan(global::System.Reactive.Unit unit)
    {
        // Shown on the parent fragment manager with no tag.
        var fragment = _fragmentFactory.Instantiate<CantScanLoyaltyCardFragment>();
        fragment.Show(ParentFragmentManager, null);
    }

    /// <summary>
    /// Hides this fragment instead of replacing it and adds the info page with the parameter
    /// bundle; the back stack entry makes back reveal this fragment again.
    /// </summary>
    private void OnNavigateToLoyaltyRules(InfoPageViewModel.Parameter parameter) =>
        ParentFragmentManager.BeginTransaction()
            .Hide(this)
            .Add<InfoPageFragment>(this, parameter.ToNavBundle(), 123)
            .AddToBackStack(null)
            .Commit();

    private void OnNavigateToCardBlockOptions(global::System.Reactive.Unit parameter)
    {
        var dialogFragment = _fragmentFactory.Instantiate<LoyaltyCardBlockOptionsFragment>();
        // Unlike the can't-scan dialog, this one goes on the activity's SupportFragmentManager.
        dialogFragment.Show(RequireActivity().SupportFragmentManager, null);
    }

    public void OnScrollChange(NestedScrollView v, int scrollX, int scrollY, int oldScrollX, int oldScrollY)
    {
        // For example, scrollY 0 hides the line and scrollY 40 shows it, so the divider appears
        // only when the content is scrolled away from the top.
        _scrolledLineView.Visibility = scrollY == 0 ? ViewStates.Gone : ViewStates.Visible;
    }
}
