/*
 * Shows the screen after a successful loyalty registration: an HTML-formatted message with working
 * links, a start-shopping button and a go-to-profile link. Clicks call view model methods. The
 * view model answers through two commands subscribed in OnCreate, and each one hands the activity
 * to LoyaltyHelper to leave the flow.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Text;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.ViewPager.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels.Triggers;
using EBind;
using Google.Android.Material.Button;
using LifecycleList = System.Collections.Generic.IEnumerable<(AndroidX.Lifecycle.Lifecycle.Event Event, System.Action Handler)>;
using Java.Lang;
using R = Lanmerio.Android.Resource;

namespace Lanmerio.Android.LoyaltyProgram
{
    internal class LoyaltySuccessfulRegistrationFragment : BaseFragment<LoyaltySuccessfulRegistrationViewModel>
    {
        /// <summary>
        /// The factory is passed to the base unchanged, so no navigation parameter is needed.
        /// </summary>
        public LoyaltySuccessfulRegistrationFragment(Func<Fragment, LoyaltySuccessfulRegistrationViewModel> newViewModel) : base(newViewModel)
        {
        }

        protected override int LayoutId => R.Layout.loyalty_successful_registration_fragment;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The command payloads are ignored; only the fact that each command fired matters.
            ViewModel.StartShopingCommand.SafeSubscribe(_ => LoyaltyHelper.GoToHome(Activity), this);
            ViewModel.GoToProfileCommand.SafeSubscribe(_ => LoyaltyHelper.GoToProfile(Activity), this);
        }

        public override void OnViewCreated(global::Android.Views.View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var card = view.FindViewById<TextView>(R.Id.loyalty_step_two_card_text);
            var startShopingButton = view.FindViewById<MaterialButton>(R.Id.loyalty_step_one_continue_button);
            var goToProfileButton = view.FindViewById<TextView>(R.Id.loyalty_step_two_go_to_profile_button);
            
            // The string is parsed as HTML in legacy mode into styled text. Setting
            // LinkMovementMethod makes the link spans respond to taps instead of showing as plain
            // text.
            card.TextFormatted = HtmlCompat.FromHtml(ViewModel.RegistrationSuccessfulString, HtmlCompat.FromHtmlModeLegacy);
            card.MovementMethod = LinkMovementMethod.Instance;
            startShopingButton.Text = ViewModel.StartShopingButtonTitle;
            goToProfileButton.Text = ViewModel.GoToProfileButtonTitle;

            // Only click events are bound here; the texts above are set once when the view is
            // created.
            new EBinding()
                .Add(startShopingButton, nameof(startShopingButton.Click), () => ViewModel.StartShoping())
                .Add(goToProfileButton, nameof(goToProfileButton.Click), () => ViewModel.GoToProfile())
                .AutoDisposeOnDestroy(ViewLifecycleOwner);
        }
    }
}
