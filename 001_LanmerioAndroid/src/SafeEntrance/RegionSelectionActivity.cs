/*
 * Shows the region-selection layout in a portrait-only activity. SingleTask launch mode keeps at
 * most one instance in its task, so launching it again brings that instance back instead of
 * creating a new one.
 */
using Android.App;
using Android.OS;
using Lanmerio.Android.Base;

namespace Lanmerio.Android.SafeEntrance
{
    [Activity (Label = "@string/app_name", Theme = "@style/AppTheme", LaunchMode = global::Android.Content.PM.LaunchMode.SingleTask, ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    internal class RegionSelectionActivity : BaseActivity
    {
        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_region_selection);
        }
    }
}
