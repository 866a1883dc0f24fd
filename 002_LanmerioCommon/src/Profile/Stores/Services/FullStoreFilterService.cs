/*
 * Keeps two filter models: a working draft in `_filter` that the setters edit, and the applied
 * `Filter` that other code reads. `Apply` hands the draft to `Filter.Apply` and then reports
 * through a boolean stream whether the filter icon should look active. `ClearAll` and `SetDefault`
 * restore the region on both models together, so draft and applied filter start from the same
 * region. The region comes from the first store's region, or the repository default when there is
 * none.
 */
using System.Reactive.Subjects;
using Lanmerio.Common.Navigation.Attributes;
using Lanmerio.Common.Profile.Stores.Models;
using Lanmerio.Common.Profile.Stores.Repositories;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.Profile.Stores.Services
{
    [RegisterSingleton(typeof(IFullStoreFilterService))]
    public class FullStoreFilterService : IFullStoreFilterService
    {
        private readonly IStoreRepository _storeRepository;
        private readonly IRegionRepository _regionRepository;
        /// <summary>
        /// Draft edited by `SetRegion`, `SetService` and `SetStoreType`; `Filter` changes only
        /// through `Apply`, `Clear` and `SetFilterDefaultRegion`.
        /// </summary>
        private FullStoreFilterModel _filter = new FullStoreFilterModel();
        private Subject<bool> _onChangeFilterIcon = new Subject<bool>();
            
        public FullStoreFilterModel Filter { get; private set; } = new FullStoreFilterModel();
        
        public FullStoreFilterService(
            IStoreRepository storeRepository,
            IRegionRepository regionRepository)
        {
            _storeRepository = storeRepository;
            _regionRepository = regionRepository;
        }

        public IObservable<bool> OnChangeFilterIcon => _onChangeFilterIcon.Debounce(300);

        /// <summary>
        /// True when the applied filter's services differ from the draft's, as judged by
        /// `ServicesEquals`.
        /// </summary>
        public bool IsServicesChanged => !Filter.ServicesEquals(_filter);

        public void Apply(bool isFilterIconChange = true)
        {
            Filter.Apply(_filter);
            // A default filter always pushes false, even when `isFilterIconChange` is false; a
            // non-default filter pushes true only when the caller asks for it.
            if (Filter.IsDefault)
            {
                _onChangeFilterIcon.OnNext(false);
                return;
            }

            if (isFilterIconChange)
                _onChangeFilterIcon.OnNext(true);
        }

        public void ReloadServices()
        {
            // Adds the applied service ids to the draft without clearing it first, so ids already
            // in the draft stay; call `ClearServices` first to make the draft match `Filter`.
            foreach (var id in Filter.ServiceIds)
                _filter.ServiceIds.Add(id);
        }

        public void ClearServices()
        {
            _filter.ServiceIds.Clear();
        }
        
        public void ClearAll()
        {
            // Both models are cleared, then `SetDefault` puts the default region back into both
            // and pushes false to the icon stream.
            _filter.Clear();
            Filter.Clear();
            SetDefault();
        }

        public void SetDefault()
        {
            SetFilterDefaultRegion();
            _onChangeFilterIcon.OnNext(false);
        }

        public void SetCurrentIcon()
        {
            _onChangeFilterIcon.OnNext(Filter.IsSaved);
        }

        public void SetRegion(int regionId, string regionName)
        {
            _filter.RegionId = regionId;
            _filter.RegionName = regionName;
        }

        public void SetService(bool isChecked, int serviceId)
        {
            if (isChecked)
            {
                _filter.ServiceIds.Add(serviceId);
                return;
            }

            _filter.ServiceIds.Remove(serviceId);
        }

        public void SetStoreType(StoreType storeType)
        {
            _filter.StoreType = storeType;
        }

        private void SetFilterDefaultRegion()
        {
            // Falls back to the repository's `DefaultRegion` when `RegionOfFirstStore` is null;
            // the same region is written to both models so they agree afterwards.
            var region = _storeRepository.RegionOfFirstStore ?? _regionRepository.DefaultRegion;
            Filter.RegionId = region.Id;
            Filter.RegionName = region.Name;
            
            _filter.RegionId = region.Id;
            _filter.RegionName = region.Name;
        }
    }
}
