/*
 * Builds a store's services sheet: a title and one item view model per service of the
 * FullStoreModel in the Parameter. Items come from the injected factory, which also receives
 * CloseDisposable. With a null store the constructor returns early, so the title stays "Услуги"
 * and the list stays empty.
 */
using System.Collections.Generic;
using Lanmerio.Common.Profile.Stores.Models;
using Lanmerio.Common.Base;

namespace Lanmerio.Common.Profile.Stores;

public class StoreDetailsServicesViewModel : ScreenViewModel
{
    private readonly Parameter _parameter;
    private readonly Func<FullStoreServiceModel, ICollection<IDisposable>, StoreDetailsServicesItemViewModel> _viewModelFactory;
    private string _titleText = "Услуги";
    private IReadOnlyList<StoreDetailsServicesItemViewModel> _services = new List<StoreDetailsServicesItemViewModel>();

    public StoreDetailsServicesViewModel(
        Parameter parameter,
        Func<FullStoreServiceModel, ICollection<IDisposable>, StoreDetailsServicesItemViewModel> viewModelFactory)
    {
        _parameter = parameter;
        _viewModelFactory = viewModelFactory;

        var store = _parameter.Store;
        if (store is null)
        {
            return;
        }

        // Example: StoreFormat "Гипермаркет" is lowercased and gets "е" appended, giving "Услуги в
        // гипермаркете"; a null or empty format keeps the plain title.
        TitleText = string.IsNullOrEmpty(store.StoreFormat) ? "Услуги" : $"Услуги в {store.StoreFormat.ToLower()}е";
        // ToList builds every item now, so the factory runs once per service here, not on each
        // enumeration of Services.
        Services = store.Services.Select(c => _viewModelFactory.Invoke(c, CloseDisposable)).ToList();
        _parameter = parameter;
    }

    public string TitleText
    {
        get => _titleText;
        private set => RaiseAndSetIfChanged(ref _titleText, value);
    }
    
    public string CloseButtonText => "Закрыть";
    
    public IReadOnlyList<StoreDetailsServicesItemViewModel> Services
    {
        get => _services;
        private set => RaiseAndSetIfChanged(ref _services, value);
    }

    public class Parameter
    {
        public Parameter(FullStoreModel store)
        {
            Store = store;
        }

        public FullStoreModel Store { get; }
    }
}
