/*
 * Container that hosts SignUpFragment in its frameLayout and gives child screens a title, a close
 * button text and a toolbar through ISignupFragmentContainer. The child is added only on first
 * creation; after a restore the fragment manager brings it back itself, so adding it again would
 * stack a second copy.
 */
using Lanmerio.Android.Common.UiExtensions;
using AndroidX.Fragment.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Authorization;
using Lanmerio.Android.Base;
using Lanmerio.Common.LoyaltyProgram.ViewModels;
using Lanmerio.Common.PersonalCabinet.Authorization;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Lanmerio.Android.LoyaltyProgram
{
    /// <summary>
    /// Фрагмент для авторизации и регистрации пользователя с 1-го раза
    /// </summary>
    internal class LoyaltyAuthContainerFragment : BaseFragment, ISignupFragmentContainer
    {
        private TextView _titleLabel;
        private TextView _closeButton;

        protected override int LayoutId => Resource.Layout.fragment_loyalty_auth_container;

        public string Title
        {
            get => _titleLabel.Text;
            set => _titleLabel.Text = value;
        }

        public string CloseButtonText
        {
            set
            {
                // A null or blank value hides the button; null is shown as an empty string.
                _closeButton.Text = value ?? string.Empty;
                _closeButton.Visibility = Converter.BoolToVisible(!string.IsNullOrWhiteSpace(value));                
            }
        }

        public Toolbar Toolbar { get; set; }

        public override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (savedInstanceState == null)
            {
                // This container's Arguments are passed straight to the child.
                ChildFragmentManager
                    .BeginTransaction()
                    .Add<SignUpFragment>(
                        this,
                        Arguments,
                        containerViewId: Resource.Id.frameLayout)
                    .Commit();
            }
        }      

        private void OnLoyaltyRegistrationWarning()
        {
            // Hides the keyboard first, then swaps the activity's loyaltyProgramContainerLayout to
            // the warning screen and adds the change to the back stack so Back returns here.
            Activity.HideKeyboard();
            Activity
               .SupportFragmentManager
               .BeginTransaction()
               .Replace<LoyaltyRegisterWarningFragment>(this, containerViewId: Resource.Id.loyaltyProgramContainerLayout)
               .AddToBackStack(null)
               .Commit();
        }       
    }
}
