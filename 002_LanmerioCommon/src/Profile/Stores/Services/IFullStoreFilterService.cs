/*
 * Store filter state: set region, services and store type, then Apply. OnChangeFilterIcon emits a
 * bool when the filter icon should change, and Apply triggers that unless isFilterIconChange is
 * false.
 */
namespace Lanmerio.Common.Profile.Stores.Services;

using Lanmerio.Common.Profile.Stores.Models;
using System;

public interface IFullStoreFilterService
{
    FullStoreFilterModel Filter { get; }
    void SetRegion(int    regionId, string regionName);
    void SetService(bool isChecked, int    serviceId);
    void SetStoreType(StoreType storeType);
    void Apply(bool             isFilterIconChange = true);
    void ReloadServices();
    void ClearAll();
    void ClearServices();
    IObservable<bool> OnChangeFilterIcon { get; }
    void       SetDefault();
    void       SetCurrentIcon();
    bool       IsServicesChanged { get; }
}
