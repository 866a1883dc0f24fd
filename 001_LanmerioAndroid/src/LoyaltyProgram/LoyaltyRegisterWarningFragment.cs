/*
 * Full-screen fragment that warns the user before they leave loyalty registration. The continue
 * button pops the activity's fragment back stack to return to the previous step. The exit button
 * goes to the home tab through LoyaltyHelper.GoToHome, which finishes the hosting activity. The
 * buttons only call the view model; the navigation runs when the view model raises its commands.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels.Triggers;
using Google.Android.Material.Button;
using EBind;
using System;

namespace Lanmerio.Android.LoyaltyProgram
{
    internal class LoyaltyRegisterWarningFragment : BaseFragment<LoyaltyRegisterWarningViewModel>
    {
        public LoyaltyRegisterWarningFragment(Func<Fragment, LoyaltyRegisterWarningViewModel> newViewModel) : base(newViewModel) { }
        protected override int LayoutId => Resource.Layout.loyalty_register_warning_layout;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Subscribed in OnCreate with the fragment as the lifecycle owner, so the
            // subscriptions last for the fragment instance and are not made again when the view is
            // recreated.
            ViewModel.ContinueRegistrationCommand.SafeSubscribe(Back, this);
            ViewModel.ExitCommand.SafeSubscribe(ExitRegistration, this);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            var title = view.FindViewById<TextView>(Resource.Id.loyaltyRegisterWarningDefaultTitle);
            var subtitle = view.FindViewById<TextView>(Resource.Id.loyaltyRegisterWarningTitle);
            var description = view.FindViewById<TextView>(Resource.Id.loyaltyRegisterWarningDescription);
            var button = view.FindViewById<MaterialButton>(Resource.Id.paymentFormBackButton);
            var exit = view.FindViewById<AppCompatButton>(Resource.Id.warningGoToHome);
            title.Text = ViewModel.Title;
            subtitle.Text = ViewModel.SubTitle;
            description.Text = ViewModel.Description;
            button.Text = ViewModel.ContinueRegistrationButtonTitle;
            exit.Text = ViewModel.ExitButtonTitle;
            // Clicks only forward to the view model, and the bindings are disposed with the view
            // lifecycle.
            var binding = new EBinding();
            binding.Add(button, nameof(MaterialButton.Click), ViewModel.ContinueRegistration);
            binding.Add(exit, nameof(AppCompatButton.Click), ViewModel.Exit);
            binding.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        private void ExitRegistration(System.Reactive.Unit a)
        {
            // Finishes the hosting activity and selects the home tab once MainActivity resumes.
            LoyaltyHelper.GoToHome(Activity);
        }

        private void Back(System.Reactive.Unit a)
        {
            // Pops the most recent entry of the activity's fragment back stack.
            Activity.SupportFragmentManager.PopBackStack();
        }
    }
}
