/*
 * Shows the LanmerioPay-unavailable dialog over the current activity and returns a task that
 * finishes when the dialog's fragment is destroyed. If the current activity is not an
 * AppCompatActivity, nothing is shown and Unit is returned at once.
 */
using System;
using Android.App;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LanmerioPay.Services;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Android.LanmerioPay.Services;

public class LanmerioPayDialogManager : ILanmerioPayDialogManager
{
    private readonly FragmentFactory _fragmentFactory;

    public LanmerioPayDialogManager(FragmentFactory fragmentFactory)
    {
        _fragmentFactory = fragmentFactory;
    }

    public async Task<Unit> OpenLanmerioPayUnavailablePopup()
    {
        if (Platform.CurrentActivity is AppCompatActivity appCompatActivity)
        {
            var lanmerioPayUnavailableFragment = _fragmentFactory.Instantiate<LanmerioPayUnavailableFragment>();
            // The dialog is shown without a tag.
            lanmerioPayUnavailableFragment.Show(appCompatActivity.SupportFragmentManager, null);

            return await lanmerioPayUnavailableFragment.Execute();
        }

        return await Task.FromResult(Unit.Default);
    }
}
