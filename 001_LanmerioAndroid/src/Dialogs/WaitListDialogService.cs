/*
 * Shows the wait-list unsubscribe confirmation and the wait-list filter dialog as fragments on the
 * current AppCompat activity and returns each dialog's result. Both methods follow the same
 * sequence: check for an AppCompat activity, switch to the main thread, wait until the activity is
 * resumed, create the fragment through the injected FragmentFactory, show it, and await its
 * Execute result.
 */
using System;
using System.Threading.Tasks;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Ecom.Product;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Profile.WaitList;
using Lanmerio.Common.Common;
using Lanmerio.Common.Managers.Dialogs;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Android.Dialogs
{
    public class WaitListDialogService : IWaitListDialogService
    {
        private readonly FragmentFactory _fragmentFactory;

        public WaitListDialogService(FragmentFactory fragmentFactory)
        {
            _fragmentFactory = fragmentFactory;
        }

        public async Task<AgreeState> ShowUnsubscribeDialogAsync()
        {
            var activity = Platform.CurrentActivity;

            if (activity is not AppCompatActivity appCompatActivity)
            {
                // Without an AppCompat activity no dialog can be shown, so the answer defaults to
                // Disagree, as if the user had declined.
                return AgreeState.Disagree;
            }

            return await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await appCompatActivity.WaitForStateAsync(AndroidX.Lifecycle.Lifecycle.State.Resumed);

                var unsubscribeProductFragment = _fragmentFactory.Instantiate<UnsubscribeProductFragment>();

                unsubscribeProductFragment.Show(appCompatActivity.SupportFragmentManager, null);

                return await unsubscribeProductFragment.Execute();
            });
        }

        public async Task<bool> ShowWaitListFilterDialogAsync()
        {
            var activity = Platform.CurrentActivity;

            if (activity is not AppCompatActivity appCompatActivity)
            {
                // This returns false for the same reason, so callers cannot tell it apart from the
                // dialog itself returning false.
                return false;
            }

            return await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await appCompatActivity.WaitForStateAsync(AndroidX.Lifecycle.Lifecycle.State.Resumed);

                var waitListFragment = _fragmentFactory.Instantiate<WaitListFilterFragment>();

                waitListFragment.Show(appCompatActivity.SupportFragmentManager, null);

                return await waitListFragment.Execute();
            });
        }
    }
}
