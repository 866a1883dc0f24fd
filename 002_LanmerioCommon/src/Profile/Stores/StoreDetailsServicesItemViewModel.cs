/*
 * Wraps one FullStoreServiceModel as a list item, copying its name and icon path once at
 * construction.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Profile.Stores.Models;

namespace Lanmerio.Common.Profile.Stores;

public class StoreDetailsServicesItemViewModel : BaseItemViewModel
{
    public StoreDetailsServicesItemViewModel(FullStoreServiceModel service)
    {
        NameText = service.Name;
        IconPath = service.Icon;
    }

    public string NameText { get; }
    
    public string IconPath { get; }
}
