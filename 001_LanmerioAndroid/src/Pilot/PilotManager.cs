/*
 * Android version of the shared pilot manager: showing the pilot opens RegionSelectionActivity
 * from the current MAUI activity, then runs the shared base logic.
 */
using Lanmerio.Android.SafeEntrance;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Address;
using Lanmerio.Common.Pilot;
using System.Threading.Tasks;

using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Content;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Android.Pilot

{
    public class PilotManager : global::Lanmerio.Common.Pilot.Managers.PilotManager
    {
        public PilotManager(IEcomContext ecomContext, IStoreService storeService) : base(ecomContext, storeService)
        {
        }

        protected override Task ShowPilotAsync()
        {
            // The intent's context is the activity in the foreground when the pilot is requested.
            Intent intent = new Intent(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, typeof(RegionSelectionActivity));
            Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.StartActivity(intent);
            // StartActivity returns without waiting for the activity, so the returned task tracks
            // only the base logic.
            return base.ShowPilotAsync();
        }
    }
}
