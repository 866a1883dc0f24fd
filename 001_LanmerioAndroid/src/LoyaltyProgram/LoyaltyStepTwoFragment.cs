/*
 * Runs the second loyalty onboarding step, which looks like step one plus a skip button. Its view
 * model is built straight from the fragment, with no navigation parameter. Commands are subscribed
 * in OnCreate for the fragment's lifetime, while texts, the pager and clicks are wired in
 * OnViewCreated. Continue leads through the view model to PersonalProfileCheckFragment, skip jumps
 * home through LoyaltyHelper, and the privacy link opens a bottom-sheet info page.
 */
using System;
using System.Reactive;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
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
    internal class LoyaltyStepTwoFragment : BaseFragment<LoyaltyStepTwoViewModel>
    {
        /// <summary>
        /// The factory is passed to the base unchanged, so the view model is made from this
        /// fragment alone.
        /// </summary>
        public LoyaltyStepTwoFragment(Func<Fragment, LoyaltyStepTwoViewModel> newViewModel) : base(newViewModel)
        {
        }
        
        protected override int LayoutId => R.Layout.loyalty_step_two_fragment;
        
        private LoyaltyPagerAdapter _adapter;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ViewModel.GoToPersonalProfileCheckCommand.SafeSubscribe(NavigateToCheckProfilePage, this);
            ViewModel.GoToPrivacyLanmerioPayCommand.SafeSubscribe(OpenInfoPage, this);
        }

        /// <summary>
        /// Replaces this fragment on the activity's fragment manager, not a parent's, and records a
        /// back-stack entry so Back returns to this step.
        /// </summary>
        private void NavigateToCheckProfilePage(Unit obj)
        {
            Activity.SupportFragmentManager
                .BeginTransaction()
                .Replace<PersonalProfileCheckFragment>(this)
                .AddToBackStack(null)
                .Commit();
        }

        public override void OnViewCreated(global::Android.Views.View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The step-one view ids are reused here, so loyalty_step_two_fragment must define
            // views with these ids and types.
            var welcomeText = view.FindViewById<TextView>(R.Id.loyalty_step_one_welcome_text);
            var privacyLanmerioPay = view.FindViewById<TextView>(R.Id.card_rollout_loyalty_message_text);
            var viewPager = view.FindViewById<ViewPager>(R.Id.loyalty_step_one_view_pager);
            var continueButton = view.FindViewById<MaterialButton>(R.Id.loyalty_step_one_continue_button);
            var indicator = view.FindViewById<CircleIndicator>(R.Id.loyalty_step_one_indicator);
            var skipButton = view.FindViewById<MaterialButton>(R.Id.skip_button);

            // Animates the indicator to each page the user swipes to.
            viewPager.PageSelected += (o, e) => indicator.AnimatePageSelected(e.Position);
            
            privacyLanmerioPay.Text = ViewModel.PrivacyLanmerioPayButtonTitle;
            privacyLanmerioPay.PaintFlags |= global::Android.Graphics.PaintFlags.UnderlineText;
            // The heading shows the view model's Name instead of a fixed welcome text.
            welcomeText.Text = ViewModel.Name;
            continueButton.Text = ViewModel.ContinueButtonTitle;
            skipButton.Text = ViewModel.SkipButtonTitle;
            

            // A new adapter is made for each view and filled by the binding below.
            _adapter = new LoyaltyPagerAdapter(Context, indicator);
            viewPager.Adapter = _adapter;
            
            // Skip calls LoyaltyHelper directly with the activity, while continue and privacy go
            // through view model methods and their commands.
            new EBinding()
                .Add(EqualityFlag.OneWay)
                .Add(() => _adapter.Items, () => ViewModel.ItemsCollection)
                .Add(continueButton, nameof(continueButton.Click), () => ViewModel.ContinueClick())
                .Add(skipButton, nameof(skipButton.Click), () => LoyaltyHelper.GoToHome(Activity))
                .Add(privacyLanmerioPay, nameof(privacyLanmerioPay.Click), () => ViewModel.GoToPrivacyLanmerioPay())
                .AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        /// <summary>
        /// Works the same way as in step one: it builds the bottom sheet through the activity's
        /// FragmentFactory and shows it on the activity's manager.
        /// </summary>
        private void OpenInfoPage(InfoPageViewModel.Parameter parameter)
        {
            var fragment = Activity.SupportFragmentManager.FragmentFactory
                .Instantiate<BottomSheetInfoPageFragmentContainer>();
            fragment.Arguments = parameter.ToNavBundle();
            fragment.Show(Activity.SupportFragmentManager, null);
        }
    }
}
