/*
 * Employee loyalty card details screen with a toolbar back button, an info title, highlighted
 * text, two navigation cells and a block card button. Clicks reach view model handlers through one
 * binding. The view model answers through two commands: one opens an info page, the other opens
 * the block options sheet. Both subscriptions and the binding end with the view lifecycle.
 */
using AndroidX.Fragment.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.Reactive;
using Lanmerio.Android.Base;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.InfoPages;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.LoyaltyProgram.ViewModels;
using EBind;

namespace Lanmerio.Android.LoyaltyProgram
{
    internal class LoyaltyCardDetailsEmployeeFragment : BaseToolbarFragment<LoyaltyCardDetailsEmployeeViewModel>
    {
        /// <summary>
        /// Used to create the block options sheet.
        /// </summary>
        private readonly FragmentFactory _fragmentFactory;

        /// <param name="newViewModel"><inheritdoc /></param>
        public LoyaltyCardDetailsEmployeeFragment(Func<Fragment, LoyaltyCardDetailsEmployeeViewModel> newViewModel, FragmentFactory fragmentFactory) : base(newViewModel)
        {
            _fragmentFactory = fragmentFactory;
        }

        /// <inheritdoc />
        protected override int LayoutId => Resource.Layout.fragment_loyalty_card_details_employee;

        /// <inheritdoc />
        protected override bool HasNavigationButton()
        {
            // Returning true asks the base toolbar to show its navigation button.
            return true;
        }

        /// <inheritdoc />
        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var infoTitle = view.FindViewById<TextView>(Resource.Id.headerTextView);
            var infoText = view.FindViewById<HighlightedTextView>(Resource.Id.textView);
            var rulesCellView = view.FindViewById<NavigationCellView>(Resource.Id.rulesCell);
            var privilegesCellView = view.FindViewById<NavigationCellView>(Resource.Id.privilegesCell);
            var blockCardButton = view.FindViewById<Button>(Resource.Id.blockCardButton);

            ToolbarTitle = ViewModel.ScreenTitle;
            infoTitle.Text = ViewModel.InfoTitle;
            infoText.AttributedText = ViewModel.InfoText;
            rulesCellView.Text = ViewModel.LoyaltyRulesText;
            privilegesCellView.Text = ViewModel.PrivilegesClubText;
            // Both cells are hidden right after their text is set, so their click bindings below
            // only take effect if something shows them again.
            rulesCellView.Hide();
            privilegesCellView.Hide();
            blockCardButton.Text = ViewModel.BlockCardButtonText;

            new EBinding()
                    .Add(rulesCellView, nameof(View.Click),  ViewModel.OnOpenLoyaltyRules)
                    .Add(privilegesCellView, nameof(View.Click), ViewModel.OnOpenPrivilegesClub)
                    .Add(blockCardButton, nameof(View.Click), ViewModel.OnBlockCardSelected)
                    .AutoDisposeOnDestroy(ViewLifecycleOwner);

            ViewModel.NavigateToInfoPageCommand.SafeSubscribe(OnNavigateToInfoPage, ViewLifecycleOwner);
            ViewModel.NavigateToCardBlockOptionsCommand.SafeSubscribe(OnNavigateToCardBlockOptions, ViewLifecycleOwner);
        }

        private void OnNavigateToInfoPage(InfoPageViewModel.Parameter parameter)
        {
            // Hides this screen instead of replacing it and adds the info page on top; the back
            // stack entry lets Back remove the page and show this screen again.
            ParentFragmentManager
                .BeginTransaction()
                .Hide(this)
                .Add<InfoPageFragment>(this, parameter.ToNavBundle(), 123)
                .AddToBackStack(null)
                .Commit();
        }

        private void OnNavigateToCardBlockOptions(Unit parameter)
        {
            // Shown on the activity's fragment manager with no tag.
            _fragmentFactory.Instantiate<LoyaltyCardBlockOptionsFragment>().Show(RequireActivity().SupportFragmentManager, null);
        }
    }
}
