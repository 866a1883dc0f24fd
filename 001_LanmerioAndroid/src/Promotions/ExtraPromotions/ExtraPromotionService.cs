/*
 * Shows an extra promotion on Android by implementing the inherited OpenPopup hook, which opens an
 * ExtraPromotionFragment dialog over the current activity.
 */
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.Promotions.ExtraPromotions;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Android.Promotions.ExtraPromotions
{
    public class ExtraPromotionService : BaseExtraPromotionService
    {
        public ExtraPromotionService(IAdminContext adminContext, IEcomContext ecomContext, INavigationContext navigationContext) : base(adminContext, ecomContext, navigationContext)
        {
        }

        protected override void OpenPopup(ExtraPromotion extraPromotion)
        {
            // Only AppCompat activities expose SupportFragmentManager, so any other activity, or
            // none, gives null and no popup appears.
            var activity = Platform.CurrentActivity as AndroidX.AppCompat.App.AppCompatActivity;

            if (activity != null)
            {
                var dialog = activity.SupportFragmentManager.FragmentFactory.Instantiate<ExtraPromotionFragment>();
                // The promotion travels to the fragment inside its Arguments bundle, wrapped as
                // the view model's Parameter.
                dialog.Arguments = new ExtraPromotionViewModel.Parameter(extraPromotion).ToNavBundle();
                dialog.Show(activity.SupportFragmentManager, dialog.Tag);
            }
        }
    }
}
