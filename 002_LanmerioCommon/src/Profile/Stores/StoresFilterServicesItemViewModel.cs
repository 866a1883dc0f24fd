/*
 * List item for one store service in the services filter. Besides notifying the view, it publishes
 * each real change of Selected through OnChecked, which is wrapped by the project's Debounce
 * extension.
 */
using System.Reactive.Subjects;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile.Stores.Models;

namespace Lanmerio.Common.Profile.Stores;

public class StoresFilterServicesItemViewModel : BaseItemViewModel
{
 private readonly Subject<bool> _onChecked = new();
 private bool _isSelected;
 private FullStoreServiceModel _service;

 public StoresFilterServicesItemViewModel(FullStoreServiceModel service)
 {
  _service = service;
 }

 public IObservable<bool> OnChecked => _onChecked.Debounce();

 public string Name => _service.Name;
 public int Id => _service.Id;

 public bool Selected
 {
  get => _isSelected;
  set
  {
   // Setting the same value does nothing, so neither a property notice nor an OnChecked value is
   // sent.
   if (_isSelected == value)
    return;
   
   _isSelected = value;
   RaisePropertyChanged();
   // This also fires when the screen model sets Selected in code, not only on user taps.
   _onChecked.OnNext(value);
  }
 }
}
