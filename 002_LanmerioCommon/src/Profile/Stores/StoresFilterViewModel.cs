/*
 * Edits one shared store filter, held by the filter service, covering store type, region and
 * services. Setup must run first: it stores the result callback and builds the region and services
 * child screens, which report back through OnResult and OnServicesResult. Start loads the cached
 * services once and ticks those whose ids are in the filter. Each user action turns Apply on,
 * writes the change into the filter service, and pushes events through subjects the view
 * subscribes to for store type, dismissal and navigation.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common.Location;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile.Stores.Models;
using Lanmerio.Common.Profile.Stores.Repositories;
using Lanmerio.Common.Profile.Stores.Services;
using Microsoft.Maui.Devices.Sensors;

namespace Lanmerio.Common.Profile.Stores;

public class StoresFilterViewModel : ScreenViewModel
{
    private readonly IStoreServiceRepository _storeServiceRepository;
    private readonly IFullStoreFilterService _filterService;
    private readonly IRegionRepository _regionRepository;
    /// <summary>
    /// Stays null until Setup runs, and ApplyFilterThenDissmiss and ClearFilter call it without a
    /// check, so Setup has to come before either of them.
    /// </summary>
    private System.Action<Result> _onResult;
    private StoresFilterRegionsViewModel _regionViewModel;
    private StoresFilterServicesViewModel _servicesViewModel;
    private string _regionChoiseText = string.Empty;
    private bool _isApplyEnabled = false;
    private readonly System.Reactive.Subjects.Subject<StoreType> _onStoreTypeChanged = new();
    private readonly System.Reactive.Subjects.Subject<Unit> _onDissmiss = new();
    private Subject<StoresFilterRegionsViewModel> _onNavigateRegionsCommand = new();
    private Subject<StoresFilterServicesViewModel> _onNavigateServicesCommand = new();

    public StoresFilterViewModel(IFullStoreFilterService filterService, IRegionRepository regionRepository, IStoreServiceRepository storeServiceRepository)
    {
        _filterService = filterService;
        _regionRepository = regionRepository;
        _storeServiceRepository = storeServiceRepository;
    }

    public ObservableRangeCollection<StoresFilterServicesItemViewModel> Services { get; } = new();

    /// <summary>
    /// Both child view models get the same filter service, so a region or service picked on their
    /// screens changes the same Filter this screen reads. Calling Setup again replaces both
    /// children.
    /// </summary>
    public void Setup(System.Action<Result> onResult)
    {
        _onResult = onResult;
        _regionViewModel = new StoresFilterRegionsViewModel(_filterService, _regionRepository, OnResult);
        _servicesViewModel = new StoresFilterServicesViewModel(_storeServiceRepository, _filterService, OnServicesResult);
    }

    /// <summary>
    /// Each of these four observables is fed only by the OnNext calls in the methods below.
    /// </summary>
    public IObservable<StoreType> OnStoreTypeChanged => _onStoreTypeChanged.Debounce();

    public IObservable<Unit> OnDissmiss => _onDissmiss.Debounce();

    public IObservable<StoresFilterRegionsViewModel> NavigateRegionCommand => _onNavigateRegionsCommand.Debounce();

    public IObservable<StoresFilterServicesViewModel> NavigateServicesCommand => _onNavigateServicesCommand.Debounce();

    public FullStoreFilterModel Filter => _filterService.Filter;

    public string TitleLabel => "Фильтр";

    public string RegionHint => "Регион";

    public string TypeLabel => "Тип магазина";

    public string SupermarketButtonLabel => "Супермаркет";

    public string GipermarketButtonLabel => "Гипермаркет";

    public string ServicesLabel => "Услуги";

    public string AllServicesText => "Все";

    public string ApplyButtonText => "Применить";

    public string ClearButtonText => "Очистить фильтр";

    public string RegionChoiseText
    {
        get => _regionChoiseText;
        private set
        {
            if (string.Equals(_regionChoiseText, value))
            {
                return;
            }

            _regionChoiseText = value;
            RaisePropertyChanged();
        }
    }

    public bool IsApplyEnabled
    {
        get => _isApplyEnabled;
        private set
        {
            if (_isApplyEnabled == value)
            {
                return;
            }

            _isApplyEnabled = value;
            RaisePropertyChanged();
        }
    }

    public override async Task Start()
    {
        // Runs on every Start, even when services are already loaded, so the Apply state always
        // follows whether the filter is saved.
        IsApplyEnabled = _filterService.Filter.IsSaved;

        // Services load once per instance, and later Starts keep the items and their Selected
        // flags. If the cache read fails, the list stays empty and the next Start tries again.
        if (Services.Any())
        {
            return;
        }

        var result = await _storeServiceRepository.FromCacheAsync();
        if (result.IsFailure)
        {
            return;
        }

        // Selection comes from the filter, so with ServiceIds {2, 5} only the items with ids 2 and
        // 5 start ticked.
        Services.ReplaceRange(result.Value.Select(c => new StoresFilterServicesItemViewModel(c)
            {
                Selected = _filterService.Filter.ServiceIds.Contains(c.Id)
            }));
    }

    public void ApplyFilterThenDissmiss()
    {
        // The filter is applied first, then the callback is told it is saved, and only then is the
        // dismissal sent.
        _filterService.Apply();
        _onResult(new Result(true));
        _onDissmiss.OnNext(Unit.Default);
    }

    public void ClearFilter()
    {
        // RegionChoiseText takes whatever RegionName the cleared filter reports. StoreType.None is
        // sent so the view can drop both type buttons, and the items are unticked here instead of
        // being reloaded.
        IsApplyEnabled = false;
        _filterService.ClearAll();
        RegionChoiseText = _filterService.Filter.RegionName;
        _onResult(new Result(true));
        _onStoreTypeChanged.OnNext(StoreType.None);
        foreach (var item in Services)
        {
            item.Selected = false;
        }
    }

    public void SetStoreType(StoreType storeType)
    {
        IsApplyEnabled = true;
        _filterService.SetStoreType(storeType);
        _onStoreTypeChanged.OnNext(storeType);
    }

    public void SetService(StoresFilterServicesItemViewModel service)
    {
        IsApplyEnabled = true;
        // Toggles the item: a ticked service becomes unticked and the other way round. The new
        // state goes to the filter with the item's id before Apply(false).
        service.Selected = !service.Selected;
        _filterService.SetService(service.Selected, service.Id);
        _filterService.Apply(false);
    }

    /// <summary>
    /// Only values that are set are pushed. A null store type or region leaves the current view
    /// state as it is.
    /// </summary>
    public void RestoreFilter()
    {
        if (Filter.StoreType != null)
        {
            _onStoreTypeChanged.OnNext(Filter.StoreType.Value);
        }
        if (Filter.RegionId != null)
        {
            RegionChoiseText = Filter.RegionName;
        }
    }

    public void NavigateToRegions()
    {
        _onNavigateRegionsCommand.OnNext(_regionViewModel);
    }

    public void NavigateToServices()
    {
        _onNavigateServicesCommand.OnNext(_servicesViewModel);
    }

    private void OnResult(StoresFilterRegionsViewModel.Result result)
    {
        // A null or empty region name from the region screen is ignored, so the text and the Apply
        // state stay the same.
        if (!string.IsNullOrEmpty(result.RegionName))
        {
            RegionChoiseText = result.RegionName;
            IsApplyEnabled = true;
        }
    }

    /// <summary>
    /// The services screen edits the filter directly, so every item here is synced again from
    /// ServiceIds instead of from the callback's data.
    /// </summary>
    private void OnServicesResult()
    {
        IsApplyEnabled = true;
        foreach (var item in Services)
        {
            item.Selected = _filterService.Filter.ServiceIds.Contains(item.Id);
        }
    }

    /// <summary>
    /// Every construction in this class passes true.
    /// </summary>
    public class Result
    {
        public bool IsFilterSaved { get; set; }

        public Result(bool isFilterSaved)
        {
            IsFilterSaved = isFilterSaved;
        }
    }
}
