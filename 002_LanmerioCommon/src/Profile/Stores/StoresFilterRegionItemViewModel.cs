/*
 * List item for the region filter that reads its name, id and RegionFias value straight from the
 * wrapped RegionModel and keeps a Selected flag that notifies the view only on change.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Profile.Stores.Models;

namespace Lanmerio.Common.Profile.Stores;

public class StoresFilterRegionItemViewModel : BaseItemViewModel
{
 private readonly RegionModel _region;
 private bool _selected;

 public StoresFilterRegionItemViewModel(RegionModel region)
 {
  _region = region;
 }

 #region Proeprty

 public string Name => _region.Name;
 public int Id => _region.Id;
 public string FiasId => _region.RegionFias;

 public bool Selected
 {
  get => _selected;
  set
  {
   if (_selected == value) return;

   _selected = value;
   RaisePropertyChanged();
  }
 }

 #endregion
}
