/*
 * Shows a gift card information page: texts are copied from the view model once when the view is
 * created, and five buttons each trigger a view model command. The fragment subscribes to those
 * same commands to navigate: shop, FAQ, rules and feedback push other fragments with the command's
 * parameter, while balance shows GiftCardBalanceFragment and ignores the value. Both the
 * subscriptions and the click bindings are tied to the view lifecycle, so each new view sets them
 * up again and they end with it.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.InfoPages;
using Lanmerio.Android.DynamicFeedback;
using Lanmerio.Common;
using System;
using Lanmerio.Common.Common;
using Lanmerio.Common.DynamicFeedback;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.Profile.GiftCards;
using System.Reactive;

namespace Lanmerio.Android.Profile.GiftCards;

internal class GiftCardsFragment : BaseToolbarFragment<GiftCardsViewModel>
{
    protected override int LayoutId => Resource.Layout.fragment_gift_cards;

    /// <summary>
    /// Asks the toolbar base class to show its navigation button on this screen.
    /// </summary>
    protected override bool HasNavigationButton()
    {
        return true;
    }

    public GiftCardsFragment(Func<Fragment, GiftCardsViewModel> newViewModel) : base(newViewModel)
    {
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        var titleTextView = view.RequireView<TextView>(Resource.Id.gift_cards_title_textview);
        var descriptionTextView = view.RequireView<TextView>(Resource.Id.gift_cards_description_textview);
        var buyGiftCardButton = view.RequireView<Button>(Resource.Id.buy_gift_card_button);
        var checkBalanceButton = view.RequireView<Button>(Resource.Id.check_balance_button);
        var cardSumRangeTextView = view.RequireView<TextView>(Resource.Id.gift_cards_sum_range_textview);
        var plasticDescriptionTextView = view.RequireView<TextView>(Resource.Id.gift_card_plastic_color_description_textview);

        var rulesButton = view.RequireView<NavigationCellView>(Resource.Id.gift_cards_rules_cell);
        var faqButton = view.RequireView<NavigationCellView>(Resource.Id.faq_button);
        var feedbackButton = view.RequireView<NavigationCellView>(Resource.Id.contacts_to_support_button);

        // Plain assignments, not bindings, so later changes to these view model values are not
        // shown.
        ToolbarTitle = ViewModel.Title;
        titleTextView.Text = ViewModel.GiftCardTitle;
        descriptionTextView.Text = ViewModel.GiftCardDescription;
        buyGiftCardButton.Text = ViewModel.BuyButtonText;
        checkBalanceButton.Text = ViewModel.CheckBalanceButtonText;
        cardSumRangeTextView.Text = ViewModel.GiftCardSumRangeText;
        plasticDescriptionTextView.Text = ViewModel.GiftCardPlasticDescription;
        rulesButton.Text = ViewModel.GiftCardRulesText;
        faqButton.Text = ViewModel.FAQText;
        feedbackButton.Text = ViewModel.FeedbackText;

        // Subscribed per view lifecycle, so a recreated view subscribes afresh; FAQ and rules both
        // open InfoPageFragment and differ only in the parameter their commands emit.
        ViewModel.OpenDynamicFeedbackCommand.SafeSubscribe(NavigateTo<DynamicFeedbackFragment, DynamicFeedbackViewModel.Parameter>, ViewLifecycleOwner);
        ViewModel.OpenGiftCardFAQCommand.SafeSubscribe(NavigateTo<InfoPageFragment, InfoPageViewModel.Parameter>, ViewLifecycleOwner);
        // The emitted value is discarded; the balance screen is shown with Show instead of being
        // pushed with NavigateTo.
        ViewModel.OpenGiftCardBalanceCommand.SafeSubscribe(_ => Show<GiftCardBalanceFragment>(), ViewLifecycleOwner);
        ViewModel.OpenGiftCardRulesCommand.SafeSubscribe(NavigateTo<InfoPageFragment, InfoPageViewModel.Parameter>, ViewLifecycleOwner);
        ViewModel.OpenGiftCardShopCommand.SafeSubscribe(NavigateTo<WebFragment, WebViewModel.Parameter>, ViewLifecycleOwner);

        // Each click only triggers a command, and the subscriptions above do the navigating, so
        // button and screen are linked through the command alone.
        var bindings = new EBind.EBinding
        {
            { buyGiftCardButton, nameof(buyGiftCardButton.Click), ViewModel.OpenGiftCardShopCommand.Trigger },
            { checkBalanceButton, nameof(checkBalanceButton.Click), ViewModel.OpenGiftCardBalanceCommand.Trigger },
            { feedbackButton, nameof(feedbackButton.Click), ViewModel.OpenDynamicFeedbackCommand.Trigger },
            { faqButton, nameof(faqButton.Click), ViewModel.OpenGiftCardFAQCommand.Trigger },
            { rulesButton, nameof(rulesButton.Click), ViewModel.OpenGiftCardRulesCommand.Trigger }
        }.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }
}
