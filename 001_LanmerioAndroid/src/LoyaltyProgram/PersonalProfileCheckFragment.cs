/*
 * Shows the member's name, an HTML personal-data notice with tappable links, and a continue
 * button. Tapping the button calls ViewModel.GoToPersonalProfile. The view model answers through
 * GoToPersonalProfileCommand with a sign-up parameter. That parameter is used to replace this
 * screen with the loyalty auth container on the back stack.
 */
using System;
using Android.OS;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Text;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels.Triggers;
using Lanmerio.Common.PersonalCabinet.Authorization;
using EBind;

namespace Lanmerio.Android.LoyaltyProgram;

internal class PersonalProfileCheckFragment(Func<AndroidX.Fragment.App.Fragment, PersonalProfileCheckViewModel> newViewModel) : BaseFragment<PersonalProfileCheckViewModel>(newViewModel)
{
    protected override int LayoutId => Resource.Layout.fragment_lp_personal_profile_check;

    public override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // Subscribed in OnCreate rather than in OnViewCreated, so navigation handling is
        // registered once per fragment instance, not once per view.
        ViewModel.GoToPersonalProfileCommand.SafeSubscribe(OpenSignupContainer, this);
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var personFullNameTextView = view.FindViewById<TextView>(Resource.Id.personFullNameTextView);
        var dataSubmissionTextView = view.FindViewById<TextView>(Resource.Id.dataSubmissionTextView);
        var changeButton = view.FindViewById<Google.Android.Material.Button.MaterialButton>(Resource.Id.changeButton);

        personFullNameTextView.Text = ViewModel.Name;

        dataSubmissionTextView.TextFormatted = HtmlCompat.FromHtml(ViewModel.PersonalDataWarningString, HtmlCompat.FromHtmlModeLegacy);
        // Without LinkMovementMethod, the links in the HTML would render but would not respond to
        // taps.
        dataSubmissionTextView.MovementMethod = LinkMovementMethod.Instance;

        changeButton.Text = ViewModel.ContinueButtonTitle;

        var binding = new EBinding();

        binding.Add(changeButton, nameof(changeButton.Click), ViewModel.GoToPersonalProfile);

        binding.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    private void OpenSignupContainer(SignUpViewModel.Parameter parameter)
    {
        // AddToBackStack lets Back return to this check screen.
        Activity!.SupportFragmentManager.BeginTransaction()
            .Replace<LoyaltyAuthContainerFragment>(this, parameter.ToNavBundle())
            .AddToBackStack(null)
            .Commit();
    }
}
