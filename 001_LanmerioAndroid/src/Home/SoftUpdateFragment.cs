/*
 * Dialog that offers an app update: the update button opens a view intent for this app's own store
 * link and then dismisses, and the later button just dismisses.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Helpers;
using EBind;

namespace Lanmerio.Android.Home
{
    /// <summary>
    /// Tells that a newer version of the app is out: update opens its store page, later closes.
    /// </summary>
    internal class SoftUpdateFragment : BaseDialogFragment
    {
        protected override int LayoutId => Resource.Layout.fragment_soft_update;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var updateButton = view.FindViewById<Button>(Resource.Id.soft_update_button);
            var laterButton = view.FindViewById<Button>(Resource.Id.soft_update_later_button);

            // Both click handlers are tied to the view lifecycle owner, so a recreated view binds
            // afresh.
            new EBinding
            {
                { updateButton, nameof(View.Click), OpenStore },
                { laterButton, nameof(View.Click), Dismiss }
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        private void OpenStore()
        {
            // ExternalApp is given the running app's own package name, and its Uri is what the
            // ActionView intent opens; the dialog closes after the activity is started.
            var app = new AppInstallHelper.ExternalApp(RequireContext().PackageName);
            StartActivity(new Intent(Intent.ActionView, app.Uri));
            Dismiss();
        }
    }
}
