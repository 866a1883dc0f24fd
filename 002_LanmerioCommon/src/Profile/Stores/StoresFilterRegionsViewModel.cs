/*
 * Screen model for choosing a region in the store filter. Start runs the base start and
 * LoadRegions at the same time. Regions are loaded from cache or API only once per instance,
 * because a filled list returns early. A failed load leaves the list empty without any error
 * shown. The chosen region goes into the shared filter service through SetRegionsId, and
 * ApplyFilter commits it and reports back through the callback given at construction.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Profile.Stores.Models;
using Lanmerio.Common.Profile.Stores.Repositories;
using Lanmerio.Common.Profile.Stores.Services;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Profile.Stores;

public class StoresFilterRegionsViewModel : ScreenViewModel
{
 private readonly IFullStoreFilterService _fullStoreFilter;
 private readonly IRegionRepository _regionRepository;
 
 private readonly Action<Result> _onResult;

 public ObservableRangeCollection<StoresFilterRegionItemViewModel> Regions { get; } = new();

 public StoresFilterRegionsViewModel(IFullStoreFilterService fullStoreFilter, IRegionRepository regionRepository, Action<Result> onResult)
 {
  _fullStoreFilter = fullStoreFilter;
  _regionRepository = regionRepository;
  _onResult = onResult;
 }

 public FullStoreFilterModel Filter => _fullStoreFilter.Filter;

 #region Methods

 public override async Task Start()
 {
  await Task.WhenAll(base.Start(), LoadRegions());
 }

 public async Task LoadRegions()
 {
  if (Regions.Any())
   return;
  
  // Returns silently on failure, so the screen stays empty and a later call tries again.
  var result = await _regionRepository.FromCacheOrApiAsync();

  if (result.IsFailure)
   return;

  Regions.ReplaceRange(result.Value.Select(c => new StoresFilterRegionItemViewModel(c)));
 }

 public void ApplyFilter()
 {
  // Apply is called with false here, while the services screen passes true.
  _fullStoreFilter.Apply(false);

  // The region name is read from the filter after Apply, so the callback gets the committed value.
  _onResult(new Result(_fullStoreFilter.Filter.RegionName));
 }

 public void SetRegionsId(int regionId, string regionName)
 {
  _fullStoreFilter.SetRegion(regionId, regionName);
 }

 public class Result
 {
  public Result(string regionName)
  {
   RegionName = regionName;
  }

  public string RegionName { get; set; }
 }

 #endregion
}
