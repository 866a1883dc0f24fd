/*
 * Runs the first loyalty onboarding step: a welcome text, a swipeable pager of items with a circle
 * indicator, an underlined privacy link and a continue button. The view model is built from a
 * LoyaltyStepOneViewModel.Parameter in the navigation arguments. Its two commands are subscribed
 * once in OnCreate, while the views are rebuilt and bound in OnViewCreated. Continue finishes the
 * hosting activity, and the privacy link opens an info page as a bottom sheet.
 */
using System;
using System.Reactive;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.LoyaltyProgram.ViewModels.Triggers;
using EBind;
using Google.Android.Material.Button;
using Me.Relex.CircleIndicatorLib;
using AndroidX.Lifecycle;
using LifecycleList = System.Collections.Generic.IEnumerable<(AndroidX.Lifecycle.Lifecycle.Event Event, System.Action Handler)>;
using R = Lanmerio.Android.Resource;

namespace Lanmerio.Android.LoyaltyProgram
{
    internal class LoyaltyStepOneFragment : BaseFragment<LoyaltyStepOneViewModel>
    {
        public LoyaltyStepOneFragment(Func<LoyaltyStepOneViewModel.Parameter, LoyaltyStepOneViewModel> newViewModel)
            : base(thisFragment => newViewModel(thisFragment.RequireNavParam<LoyaltyStepOneViewModel.Parameter>()))
        {
        }

        protected override int LayoutId => R.Layout.loyalty_step_one_fragment;
        /// <summary>
        /// Recreated for each view; the binding in OnViewCreated fills its Items from the view
        /// model.
        /// </summary>
        private LoyaltyPagerAdapter _adapter;
        
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Subscribed with the fragment as owner, so they cover the fragment's lifetime rather
            // than a single view.
            ViewModel.ContinueCommand.SafeSubscribe(Continue, this);
            ViewModel.GoToPrivacyLanmerioPayCommand.SafeSubscribe(OpenInfoPage, this);
        }
        
        public override void OnViewCreated(global::Android.Views.View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var welcomeText = view.FindViewById<TextView>(R.Id.loyalty_step_one_welcome_text);
            var privacyLanmerioPay = view.FindViewById<TextView>(R.Id.card_rollout_loyalty_message_text);
            var viewPager = view.FindViewById<ViewPager>(R.Id.loyalty_step_one_view_pager);
            var continueButton = view.FindViewById<MaterialButton>(R.Id.loyalty_step_one_continue_button);
            var indicator = view.FindViewById<CircleIndicator>(R.Id.loyalty_step_one_indicator);

            // Keeps the indicator in step with swipes by animating to the newly selected page
            // position.
            viewPager.PageSelected += (o, e) => indicator.AnimatePageSelected(e.Position);
            
            privacyLanmerioPay.Text = ViewModel.PrivacyLanmerioPayButtonTitle;
            // The bitwise OR adds underlining while keeping any paint flags already set.
            privacyLanmerioPay.PaintFlags |= global::Android.Graphics.PaintFlags.UnderlineText;
            welcomeText.Text = ViewModel.WelcomeText;
            continueButton.Text = ViewModel.ContinueButtonTitle;

            _adapter = new LoyaltyPagerAdapter(Context, indicator);
            viewPager.Adapter = _adapter;
            
            // Pushes ItemsCollection into the adapter one way, and routes the two clicks to view
            // model methods that answer through the commands subscribed in OnCreate.
            new EBinding()
                .Add(EqualityFlag.OneWay)
                .Add(() => _adapter.Items, () => ViewModel.ItemsCollection)
                .Add(continueButton, nameof(continueButton.Click), () => ViewModel.ContinueClick())
                .Add(privacyLanmerioPay, nameof(privacyLanmerioPay.Click), () => ViewModel.GoToPrivacyLanmerioPay())
                .AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        private void Continue(Unit obj)
        {
            // Finishing the activity ends the whole onboarding flow it hosts; the Unit payload
            // carries nothing.
            Activity.Finish();
        }

        private void OpenInfoPage(InfoPageViewModel.Parameter parameter)
        {
            // Created through the activity manager's FragmentFactory so fragments with constructor
            // parameters can be built. It is shown on the activity's manager, above the whole
            // screen.
            var fragment = Activity.SupportFragmentManager.FragmentFactory
                .Instantiate<BottomSheetInfoPageFragmentContainer>();
            fragment.Arguments = parameter.ToNavBundle();
            fragment.Show(Activity.SupportFragmentManager, null);
        }
    }
}
