/*
 * Decides whether the active store's city takes part in the loyalty program, using FiasIds of
 * cities flagged IsInLoyalty that Preload fetches from the store service. It persists the selected
 * region and a dialog-shown flag under the "UserContextPreferences" preference store.
 * ShowPilotFlowAsync starts a subclass-defined display. It then waits until SetResultForPilotFlow
 * completes a shared TaskCompletionSource.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Address;
using Lanmerio.Common.Ecom.Address.Models;
using Lanmerio.Common.Extensions;
using CSharpFunctionalExtensions;
using Microsoft.Maui.Storage;

namespace Lanmerio.Common.Pilot.Managers;

public abstract class PilotManager : IPilotManager
{
    private readonly IEcomContext     _ecomContext;
    private readonly IStoreService  _storeService;
    /// <summary>
    /// This stays null until Preload succeeds. Calling IsPilotRegion before then throws
    /// NullReferenceException.
    /// </summary>
    private       HashSet<string>   _fiasIdLookup;
    private TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>();
    protected PilotManager(IEcomContext ecomContext, IStoreService storeService)
    {
        _ecomContext = ecomContext;
        _storeService  = storeService;
    }

    public async Task<Result> Preload()
    {
        var regionsResult = await _storeService.Cities().ConfigureAwait(false);
        if (regionsResult.IsSuccess)
        {
            var lookup = regionsResult.Value.Where(x => x.IsInLoyalty).Select(x => x.FiasId);
            _fiasIdLookup = new HashSet<string>(lookup);
            return Result.Success();
        }
        
        return Result.Failure(regionsResult.Error.ToString());
    }
    
    public bool IsPilotRegion()
    {
        string fiasId = _ecomContext.ActiveStore.City.FiasId;
        return _fiasIdLookup.Contains(fiasId);
    }
    
    public City? SelectedRegion
    {
        get => PreferencesEx.Get<City>(nameof(SelectedRegion), "UserContextPreferences");
        set => PreferencesEx.Set<City>(nameof(SelectedRegion), value, "UserContextPreferences");
        
    }

    public bool IsPilotRegionDialogWasShown
    {
        get => Preferences.Get(nameof(IsPilotRegionDialogWasShown), false, "UserContextPreferences");
        set => Preferences.Set(nameof(IsPilotRegionDialogWasShown), value, "UserContextPreferences");
    }

    public async Task<bool> ShowPilotFlowAsync()
    {
        // A completed source would make the await return at once. Replacing it lets each new flow
        // wait for its own SetResultForPilotFlow call.
        if (_tcs.Task.IsCompleted)
        {
            _tcs = new TaskCompletionSource<bool>();
        }
        await ShowPilotAsync();
        return await _tcs.Task;
    }

    protected virtual Task ShowPilotAsync() => Task.FromResult(true);

    /// <summary>
    /// TrySetResult makes repeated or late calls no-ops. Several screens may each complete the same
    /// flow.
    /// </summary>
    public void SetResultForPilotFlow() => _tcs.TrySetResult(true);
}
