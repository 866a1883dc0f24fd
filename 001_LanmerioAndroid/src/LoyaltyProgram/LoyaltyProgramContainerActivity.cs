/*
 * Portrait activity that hosts one loyalty step page, chosen by an integer extra in its launch
 * intent. The static builders write that extra. The step-one builder can also nest the step-one
 * parameter as a bundle, which becomes the fragment's arguments. The page is placed only on first
 * creation, and back presses are ignored.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Lanmerio.Android.Base;
using Lanmerio.Common.LoyaltyProgram.ViewModels.Triggers;

namespace Lanmerio.Android.LoyaltyProgram
{
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    internal class LoyaltyProgramContainerActivity : BaseActivity
    {
        /// <summary>
        /// Extra keys shared by the intent builders and NavigateToPage.
        /// </summary>
        private const string navKey = "LPCANavKey";
        private const string stepOneNavKey = "LPCAStepOneNavKey";
        /// <summary>
        /// Stored as an int in the intent; 0 means no page.
        /// </summary>
        private enum LoyaltyParameter
        {
            None = 0,
            StepOnePage = 1,
            StepTwoPage = 2,
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.loyalty_program_container_layout);
            // On recreation the fragment manager restores its fragments, so placing the page again
            // is skipped.
            if (savedInstanceState is null)
            {
                NavigateToPage();
            }
        }

        private void NavigateToPage()
        {
            // Missing extras or a missing key give 0, which maps to None, so the container stays
            // empty.
            var index = (LoyaltyParameter)(Intent.Extras?.GetInt(navKey) ?? 0);
            switch (index)
            {
                case LoyaltyParameter.StepOnePage:
                    // The bundle is null when the intent was built without a parameter.
                    var bundle = Intent.Extras?.GetBundle(stepOneNavKey);
                    NavigateToFragment<LoyaltyStepOneFragment>(bundle);
                    break;
                case LoyaltyParameter.StepTwoPage:
                    NavigateToFragment<LoyaltyStepTwoFragment>();
                    break;
            }
        }

        public static Intent GetLoyaltyStepOnePageIntent(Context context, LoyaltyStepOneViewModel.Parameter? p)
        {
            var intent = new Intent(context, typeof(LoyaltyProgramContainerActivity));
            var bundle = new Bundle();
            bundle.PutInt(navKey, (int)LoyaltyParameter.StepOnePage);
            // A null parameter leaves the nested bundle out.
            if (p is not null)
            {
                bundle.PutBundle(stepOneNavKey, p.ToNavBundle());
            }
            intent.PutExtras(bundle);
            return intent;
        }

        public static Intent GetLoyaltyStepTwoPageIntent(Context context)
        {
            var intent = new Intent(context, typeof(LoyaltyProgramContainerActivity));
            var bundle = new Bundle();
            bundle.PutInt(navKey, (int)LoyaltyParameter.StepTwoPage);
            intent.PutExtras(bundle);
            return intent;
        }

        private void NavigateToFragment<T>(Bundle bundle = null) where T : AndroidX.Fragment.App.Fragment
        {
            // Puts a new T into the container layout, with the bundle (possibly null) as its
            // arguments, and commits.
            SupportFragmentManager.Replace<T>(Resource.Id.loyaltyProgramContainerLayout, bundle)
                .Commit();
        }

        /// <summary>
        /// The empty body with no base call means the back button neither closes this activity nor
        /// pops its fragments.
        /// </summary>
        public override void OnBackPressed()
        {
        }
    }
}
