/*
 * Screen model for the services filter popup, which works on a filter service shared with other
 * screens. Start runs the base start and LoadServices at the same time. The first load reads
 * services from cache only and builds items. Later loads skip fetching and only resync each item's
 * Selected state with the filter's ServiceIds. Checks go to the filter service, and IsApplyEnabled
 * follows its IsServicesChanged flag. Close reloads the filter's service selection and dismisses,
 * while ApplyFilter commits, dismisses and calls back.
 */
using System.Reactive;
using System.Reactive.Subjects;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile.Stores.Models;
using Lanmerio.Common.Profile.Stores.Repositories;
using Lanmerio.Common.Profile.Stores.Services;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Profile.Stores;

public class StoresFilterServicesViewModel : ScreenViewModel
{
 private readonly IStoreServiceRepository _storeServiceRepository;
 private readonly IFullStoreFilterService _filterService;

  private readonly Action _onResult;

 /// <summary>
 /// Emitted by Close and ApplyFilter; the view listens through OnDissmiss.
 /// </summary>
 public readonly Subject<Unit> _onDismiss = new();
 private bool _isApplyEnabled;

 public ObservableRangeCollection<StoresFilterServicesItemViewModel> Services { get; } = new();
 public StoresFilterServicesViewModel(IStoreServiceRepository storeServiceRepository, IFullStoreFilterService filterService, Action onResult)
 {
  _storeServiceRepository = storeServiceRepository;
  _filterService = filterService;
  _onResult = onResult;
 }

 /// <summary>
 /// Закрытие окна
 /// </summary>
 public IObservable<Unit> OnDissmiss => _onDismiss.Debounce();

 public FullStoreFilterModel Filter => _filterService.Filter;
 
 public bool IsApplyEnabled
 {
  get => _isApplyEnabled;
  private set
  {
   if (_isApplyEnabled == value) return;

   _isApplyEnabled = value;
   RaisePropertyChanged();
  }
 }

 #region METHOD

 public override async Task Start()
 {
  await Task.WhenAll(base.Start(), LoadServices());
 }

 public async Task LoadServices()
 {
  // On a repeat visit the items already exist, so only their checks are refreshed from the current
  // filter.
  if (Services.Any())
  {
   SetSelectedServices();
   
   return;
  }

  // Only the cache is read here; on failure the list stays empty and nothing is selected.
  var result = await _storeServiceRepository.FromCacheAsync();

  if (result.IsFailure) return;

  Services.ReplaceRange(result.Value.Select(c => new StoresFilterServicesItemViewModel(c)));

  SetSelectedServices();
 }
 
 public void Close()
 {
  // Clears the services and then reloads them in the filter service, so edits made in this popup
  // are not kept after it closes without applying.
  _filterService.ClearServices();
  _filterService.ReloadServices();
  _onDismiss.OnNext(Unit.Default);
 }

 public void ApplyFilter()
 {
  // Apply gets true here; the dismiss is sent before the result callback runs.
  _filterService.Apply(true);
  _onDismiss.OnNext(Unit.Default);
  _onResult();
 }

 public void SetServiceId(bool isChecked, int serviceId)
 {
  _filterService.SetService(isChecked, serviceId);
  // Apply stays enabled only while the filter service reports a change to the services selection.
  IsApplyEnabled = _filterService.IsServicesChanged;
 }

 private void SetSelectedServices()
 {
  // Setting Selected here also makes each changed item emit through OnChecked.
  foreach (var service in Services)
   service.Selected = Filter.ServiceIds.Contains(service.Id);
  
  IsApplyEnabled = _filterService.IsServicesChanged;
 }

 #endregion
}
