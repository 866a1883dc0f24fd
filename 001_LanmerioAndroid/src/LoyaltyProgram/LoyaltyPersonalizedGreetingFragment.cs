/*
 * Bottom sheet that shows a greeting rendered from the view model's HTML text, with a continue
 * button that dismisses it. When the fragment is destroyed, the view model is told through
 * OnClose.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Text;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Common.LoyaltyProgram.ViewModels;
using System;
using EBind;

namespace Lanmerio.Android.LoyaltyProgram
{
    internal class LoyaltyPersonalizedGreetingFragment : BaseBottomSheetDialogFragment<LoyaltyPersonalizedGreetingViewModel>
    {
        public LoyaltyPersonalizedGreetingFragment(Func<AndroidX.Fragment.App.Fragment, LoyaltyPersonalizedGreetingViewModel> newViewModel) : base(newViewModel)
        {
        }

        protected override int LayoutId => Resource.Layout.loyalty_personalized_greeting;

        public override int Theme => Resource.Style.Theme_Lanmerio_LoyaltyViewpager;

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var textLabel = view.FindViewById<TextView>(Resource.Id.text)!;
            var continueButton = view.FindViewById<Button>(Resource.Id.continue_button)!;

            continueButton.Text = ViewModel.ContinueButtonText;

            new EBinding
            {
                () => textLabel.TextFormatted == HtmlCompat.FromHtml(ViewModel.TextHtml, HtmlCompat.FromHtmlModeLegacy),
                { continueButton, nameof(View.Click), Dismiss },
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        /// <summary>
        /// Uses fragment destruction rather than view destruction, so OnClose is not called when
        /// only the view is recreated; it runs after the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel.OnClose();
        }
    }
}
