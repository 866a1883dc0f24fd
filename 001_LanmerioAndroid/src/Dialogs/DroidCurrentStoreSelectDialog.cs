/*
 * Shows address, delivery-method and age-gate dialogs as fragments on the current AppCompat
 * activity. Each fragment is created through the injected FragmentFactory and receives its
 * arguments as a navigation bundle. The async methods return the result the dialog fragment
 * produces; when no AppCompat activity is current, nothing is shown and they return Disagree.
 */
using System;
using System.Threading.Tasks;
using Android;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Ecom.AddressStoreSelection;
using Lanmerio.Android.Ecom.Product;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Managers.Dialogs;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Android.Dialogs
{
    public class DroidCurrentStoreSelectDialog : ICurrentStoreSelectDialog
    {
        private readonly FragmentFactory _fragmentFactory;

        public DroidCurrentStoreSelectDialog(FragmentFactory fragmentFactory)
        {
            _fragmentFactory = fragmentFactory;
        }

        public void ShowSelectAddressDialog(AddressViewModel.Parameter parameter)
        {
            // Without an AppCompat activity there is no support fragment manager to show the
            // dialog on, so the request is dropped silently.
            if (Platform.CurrentActivity is not AppCompatActivity { } activity)
            {
                return;
            }

            var addressFragment = _fragmentFactory.Instantiate<AddressFragment>();

            addressFragment.Arguments = parameter.ToNavBundle();
            addressFragment.Show(activity.SupportFragmentManager, null);
        }

        public Task<AgreeState> ShowAskDeliveryTypeDialogAsync(ReceivingMethod method, bool selectedStoreHasOfflinePayment = true)
        {
            if (Platform.CurrentActivity is not AppCompatActivity { } activity)
            {
                return Task.FromResult(AgreeState.Disagree);
            }

            var fragment = _fragmentFactory.Instantiate<AskDeliveryMethodFragment>();
            fragment.Arguments = new AskDeliveryTypeViewModel.Parameter(method, selectedStoreHasOfflinePayment).ToNavBundle();

            fragment.Show(activity.SupportFragmentManager, null);

            // Unlike the age gate, this dialog is shown at once on the calling thread, without
            // waiting for the activity to be resumed.
            return fragment.Execute();
        }

        public async Task<AgreeState> ShowAgeGateDialogAsync()
        {
            var activity = Platform.CurrentActivity;

            if (activity is not AppCompatActivity appCompatActivity)
            {
                return AgreeState.Disagree;
            }

            return await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // The dialog is shown on the main thread and only after the activity reaches the
                // Resumed state, because committing a dialog fragment after the activity has saved
                // its state throws.
                await appCompatActivity.WaitForStateAsync(AndroidX.Lifecycle.Lifecycle.State.Resumed);

                var agreeStateFragment = _fragmentFactory.Instantiate<AgeGateFragment>();

                agreeStateFragment.Show(appCompatActivity.SupportFragmentManager, null);

                return await agreeStateFragment.Execute();
            });
        }

        public void CloseDialogIfShown()
        { }
    }
}
