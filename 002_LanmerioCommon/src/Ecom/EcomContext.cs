/*
 * Keeps the shopper's e-commerce context: the active store, the delivery address, how goods are
 * received and the age-gate answer. Each of these is cached in one Preferences container and
 * raised through PropertyChanged. On login it reconciles that local state with the server by
 * reading the server's store, address and receiving method, then pushing or adopting stores. A
 * DeliveryAddress observer set up in the constructor uploads each non-null local address change
 * and then runs the AfterAddressSet handlers. Logout resets everything except the active store.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Addresses;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Analytics.AppCenter;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.Ecom.Address;
using Lanmerio.Common.Ecom.Address.Models;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Logs;
using Lanmerio.Common.PersonalCabinet;
using AsyncAwaitBestPractices;
using CSharpFunctionalExtensions;
using DryIoc;
using Microsoft.Maui.Storage;
using Unit = System.Reactive.Unit;

namespace Lanmerio.Common.Ecom
{
    /// <summary>
    /// Every setter below returns early on an unchanged value, so neither notifications nor
    /// Preferences writes happen for repeated assignments.
    /// </summary>
    public class EcomContext : IEcomContext, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared Preferences container name; every persisted value here uses it with the property
        /// name as key.
        /// </summary>
        private const string ECOM_CONTEXT_PREFERENCES = "EcomContextPreferences";
        private readonly IUserContext _userContext;
        private readonly IStoreService _storeService;
        private readonly IUserAddressService _userAddressService;
        private readonly ILogService _logService;
        
        private ReceivingMethod _receivingMethod;
        /// <summary>
        /// Backing field for AgeGateAgreement, loaded from Preferences in the constructor.
        /// </summary>
        private AgreeState _ageGateArgeement;
        /// <summary>
        /// SyncReceiveMethodQueued hands every server sync to this queue, so the queue decides how
        /// overlapping sync requests are run.
        /// </summary>
        private TaskQueue _syncReceiveMethodQueue = new TaskQueue();
        private bool _storeSelectedManually = Preferences.Get(nameof(IsStoreSelectedManually), false, ECOM_CONTEXT_PREFERENCES);
        /// <summary>
        /// Marks an address that came from the server, so the DeliveryAddress observer skips
        /// uploading it back; it is cleared when the observer meets it or on logout.
        /// </summary>
        private DeliveryAddress _remoteAddress;

        /// <summary>
        /// Field initializers restore the last store and address from Preferences before the
        /// constructor body runs; a null store leaves Initialized false.
        /// </summary>
        private Store _activeStore = PreferencesEx.Get<Store>(nameof(ActiveStore), ECOM_CONTEXT_PREFERENCES);
        private DeliveryAddress _deliveryAddress = PreferencesEx.Get<DeliveryAddress>(nameof(DeliveryAddress), ECOM_CONTEXT_PREFERENCES);

        /// <summary>
        /// Starts with a no-op handler so GetInvocationList always has a delegate to return, even
        /// with no outside subscribers.
        /// </summary>
        public event Func<Task> AfterAddressSet = () => Task.CompletedTask;

        public EcomContext(
            IUserContext userContext,
            IStoreService storeRepository,
            IUserAddressService userAddressService,
            ILogService logService)
        {
            _userContext = userContext;
            _storeService = storeRepository;
            _userAddressService = userAddressService;
            _logService = logService;

            // Enums are restored here with defaults of RegionDefault and None when nothing is
            // stored yet.
            _receivingMethod = PreferencesEx.GetEnum(nameof(ReceivingMethod), ReceivingMethod.RegionDefault, ECOM_CONTEXT_PREFERENCES);
            _ageGateArgeement = PreferencesEx.GetEnum(nameof(AgeGateAgreement), AgreeState.None, ECOM_CONTEXT_PREFERENCES);
            
            // Login triggers server reconciliation, and logout runs CleanDeinitialize.
            _userContext.AfterLoggedIn += SetReceiveMethodAddressAndStore;
            _userContext.AfterLoggedOut += CleanDeinitialize;

            // Null addresses are filtered out, so clearing the address on logout never reaches the
            // upload below.
            this.OnPropertyChanges(x => x.DeliveryAddress)
                .Where(currentAddress => currentAddress != null)
                .PerformSamplingTask(async currentAddress =>
                {
                    // An address just received from the server is not sent back; the marker is
                    // cleared so a later local change with a different address is uploaded.
                    if (currentAddress == _remoteAddress)
                    {
                        _remoteAddress = null;
                        return;
                    }

                    // The comment is blanked before each upload, so it is never sent along with a
                    // changed address.
                    currentAddress.Comment = string.Empty;

                    var updateAddressResult = await _userAddressService.UpdateCurrentAddress(currentAddress);

                    if (updateAddressResult.IsSuccess)
                    {
                        // All AfterAddressSet handlers are started together and awaited as a
                        // group, only after a successful upload.
                        await Task.WhenAll(AfterAddressSet
                                .GetInvocationList()
                                .OfType<Func<Task>>()
                                .Select(t => t())
                                .ToArray())
                            .ConfigureAwait(false);
                    }
                })
                .Subscribe();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsStoreSelectedManually
        {
            get => _storeSelectedManually;
            set
            {
                if (_storeSelectedManually == value)
                {
                    return;
                }
                
                _storeSelectedManually = value;
                OnPropertyChanged();

                Preferences.Set(nameof(IsStoreSelectedManually), value, ECOM_CONTEXT_PREFERENCES);
            }
        }

        public Store ActiveStore
        {
            // Reading ActiveStore before Initialize or a sync has set a store throws; Initialized
            // is the way to check first.
            get => _activeStore ?? throw new InvalidOperationException("Not initialized yet");

            private set
            {
                if (Equals(_activeStore, value))
                {
                    return;
                }
                
                _activeStore = value;
                // Initialized depends on _activeStore, so its change is raised together with
                // ActiveStore's.
                OnPropertyChanged(nameof(Initialized));
                OnPropertyChanged();
                
                PreferencesEx.Set(nameof(ActiveStore), value, ECOM_CONTEXT_PREFERENCES);
            }
        }

        public DeliveryAddress DeliveryAddress
        {
            get => _deliveryAddress;
            set
            {
                if (Equals(_deliveryAddress, value))
                {
                    return;
                }

                // The field keeps the value PreferencesEx.Set returns, and that is what the
                // address observer and later reads work with.
                _deliveryAddress = PreferencesEx.Set(nameof(DeliveryAddress), value, ECOM_CONTEXT_PREFERENCES);

                // ReceivingMethodNotSelected depends on both DeliveryAddress and ReceivingMethod,
                // so both setters raise it.
                OnPropertyChanged(nameof(ReceivingMethodNotSelected));
                OnPropertyChanged();
            }
        }

        public ReceivingMethod ReceivingMethod
        {
            get => _receivingMethod;
            set
            {
                if (_receivingMethod == value)
                {
                    return;
                }
                
                _receivingMethod = PreferencesEx.SetEnum(nameof(ReceivingMethod), value, ECOM_CONTEXT_PREFERENCES);
                
                OnPropertyChanged(nameof(ReceivingMethodNotSelected));
                OnPropertyChanged();
            }
        }

        public bool Initialized => _activeStore != null;

        /// <summary>
        /// True only while there is no address and the method is still RegionDefault, which is also
        /// the state after logout.
        /// </summary>
        public bool ReceivingMethodNotSelected => DeliveryAddress == null && ReceivingMethod == ReceivingMethod.RegionDefault;

        public AgreeState AgeGateAgreement
        {
            get => _ageGateArgeement;
            set
            {
                if (_ageGateArgeement == value)
                {
                    return;
                }
                
                _ageGateArgeement = PreferencesEx.SetEnum(nameof(AgeGateAgreement), value, ECOM_CONTEXT_PREFERENCES);
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Fetches the default store only when none was restored or set; a store failure is
        /// returned as is, and an initialized context succeeds without any request.
        /// </summary>
        public async Task<Result<Unit, DomainError>> Initialize()
        {
            if (!Initialized)
            {
                var storeResult = await _storeService.DefaultStore().ConfigureAwait(false);
                
                if (storeResult.IsFailure)
                {
                    return Result.Failure<Unit, DomainError>(storeResult.Error);
                }

                ActiveStore = storeResult.Value;
            }
            
            return Result.Success<Unit, DomainError>(Unit.Default);
        }

        /// <summary>
        /// ActiveStore is not reset, so the context stays initialized after logout; _remoteAddress
        /// is cleared after the address so no stale marker survives.
        /// </summary>
        public Task CleanDeinitialize()
        {
            DeliveryAddress = null;
            _remoteAddress = null;
            ReceivingMethod = ReceivingMethod.RegionDefault;
            AgeGateAgreement = AgreeState.None;
            IsStoreSelectedManually = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Passes true as the third argument to SetCurrentUserStore and reports only the
        /// BasketChanged flag of the response; local state is not touched.
        /// </summary>
        public async Task<Result<bool, DomainError>> CanChange(Store store, ReceivingMethod receivingMethod)
        {
            var setShopResult = await _storeService.SetCurrentUserStore(store, receivingMethod, true);
            return setShopResult.IsSuccess ? Result.Success<bool, DomainError>(setShopResult.Value.BasketChanged) : Result.Failure<bool, DomainError>(setShopResult.Error);
        }

        /// <summary>
        /// Same call with false; the local active store and promotions change only on success, and
        /// the full server result is returned either way.
        /// </summary>
        public async Task<Result<SetShopResponse, DomainError>> SaveOnServer(Store store, ReceivingMethod receivingMethod)
        {
            var setShopResult = await _storeService.SetCurrentUserStore(store, receivingMethod, false);
            
            if (setShopResult.IsSuccess)
            {
                SetActiveStoreAndUpdatePromotions(store);
            }

            return setShopResult;
        }

        /// <summary>
        /// Unlike the DeliveryAddress setter, this has no equality check, so notifications and the
        /// analytics call happen even for an unchanged address.
        /// </summary>
        public void UpdateDeliveryAddressWithNotify(DeliveryAddress address)
        {
            // Storing and raising DeliveryAddress sends the passed address through the upload observer,
            // unless it is the address just taken from the server.
            _deliveryAddress = PreferencesEx.Set(nameof(DeliveryAddress), address, ECOM_CONTEXT_PREFERENCES);
            AppAnalytics.MindboxSdk.EditCustomerShop(_userContext).SafeFireAndForget();
            OnPropertyChanged(nameof(ReceivingMethodNotSelected));
            OnPropertyChanged(nameof(DeliveryAddress));
        }
        
        /// <summary>
        /// Request failures end the refresh silently, and nothing changes when no matching store is
        /// found.
        /// </summary>
        public async Task RefreshCurrentStore()
        {
            Store currentStore;

            if (_userContext.Authorized)
            {
                var currentUserStore = await _storeService.CurrentUserStore();

                if (currentUserStore.IsFailure)
                {
                    return;
                }

                // Item2 of the current-user-store result is the store; Item1 is the receiving
                // method read in GetStoreAndAddress.
                currentStore = currentUserStore.Value.Item2;
            }
            else
            {
                var cityShopsResult = await _storeService.AllCityShops();

                if (cityShopsResult.IsFailure)
                {
                    return;
                }

                // City shops are grouped by a key with a FiasId; the group for the active store's
                // city is picked, then the store with the same Id. Both lookups read ActiveStore,
                // which throws if uninitialized.
                currentStore = cityShopsResult.Value.FirstOrDefault(x => x.Key.FiasId == ActiveStore.City.FiasId)?.Select(x => x)?.FirstOrDefault(x => x.Id == ActiveStore.Id);
            }
            
            if (currentStore != null)
            {
                // Copy is applied to the instance already held before the setter runs; the
                // promotions refresh in SetActiveStoreAndUpdatePromotions runs whether or not that
                // setter detects a change.
                ActiveStore.Copy(currentStore);
                SetActiveStoreAndUpdatePromotions(currentStore);
            }
        }

        /// <summary>
        /// Callers await the task returned by the queue, not SyncStores directly.
        /// </summary>
        public Task SyncReceiveMethodQueued(bool appSessionStarted = false) => _syncReceiveMethodQueue.Enqueue(() => SyncStores(appSessionStarted));
        
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        
        /// <summary>
        /// A missing address or a still-default receiving method means the server holds the answer,
        /// so a full sync runs with appSessionStarted true. Otherwise the locally chosen store and
        /// address are uploaded.
        /// </summary>
        private async Task SetReceiveMethodAddressAndStore()
        {
            var hasDeliveryAddress = DeliveryAddress != null;
            var notSelectedReceivingMethod = ReceivingMethod == ReceivingMethod.RegionDefault;

            if (!hasDeliveryAddress || notSelectedReceivingMethod)
            {
                await SyncReceiveMethodQueued(true);
            }
            else if (hasDeliveryAddress)
            {
                await SetStoreAndUpdateCurrentAddress();
            }
            else
            {
                await _storeService.SetCurrentUserStore(ActiveStore, ReceivingMethod);
            }
        }
        
        private async Task SyncStores(bool appSessionStarted)
        {
            // The decision is made first and applied after, so an empty pair (on failure or
            // RegionDefault) makes no request and changes nothing.
            var (currentStoreToSet, activeStoreToSet) = await GetCurrentAndActiveStores(appSessionStarted);
            await SetCurrentAndActiveStore(currentStoreToSet, activeStoreToSet);
        }

        private async Task<(Store currentStoreToSet, Store activeStoreToSet)> GetCurrentAndActiveStores(bool appSessionStarted)
        {
            var syncStores = await GetStoreAndAddress();

            if (syncStores.IsFailure)
            {
                return (null, null);
            }

            var currentStoreFromServer = syncStores.Value.Store;
            var addressFromServer = syncStores.Value.DeliveryAddress;
            var receivingMethod = syncStores.Value.ReceivingMethod;
            // The server's method replaces the local one; a missing server value becomes
            // RegionDefault and ends the sync with nothing to set.
            ReceivingMethod = receivingMethod;

            if (ReceivingMethod == ReceivingMethod.RegionDefault)
            {
                return (null, null);
            }

            Store currentStoreToSet = null;
            Store activeStoreToSet = null;

            var storeIsSet = currentStoreFromServer != null;
            var deliveryAddressIsSet = addressFromServer != null;
            // Reading ActiveStore here throws when the context has no store yet.
            var storesNotEqual = currentStoreFromServer?.Id != ActiveStore.Id;
            var remoteAddressCorrect = addressFromServer?.Coordinate != null;

            // No server store: the local store is pushed up. A different server store: it is
            // adopted locally.
            if (!storeIsSet)
            {
                currentStoreToSet = ActiveStore;
            }
            else if (storesNotEqual)
            {
                activeStoreToSet = currentStoreFromServer;
            }

            if (deliveryAddressIsSet && remoteAddressCorrect)
            {
                if (ReceivingMethod == ReceivingMethod.RegionDefault)
                {
                    ReceivingMethod = ReceivingMethod.Delivery;
                }

                // With a usable server address, the same store is both pushed and activated, e.g.
                // Pickup with server store 5 gives (5, 5).
                activeStoreToSet = currentStoreToSet = ReceivingMethod == ReceivingMethod.Delivery
                    ? await GetDeliveryRemoteStore(addressFromServer, currentStoreFromServer, appSessionStarted)
                    : currentStoreFromServer;

                return (currentStoreToSet, activeStoreToSet);
            }

            // An address without a coordinate, or no server store, keeps the earlier choice
            // unchanged.
            if (deliveryAddressIsSet || currentStoreFromServer == null)
            {
                return (currentStoreToSet, activeStoreToSet);
            }

            if (ReceivingMethod == ReceivingMethod.RegionDefault)
            {
                ReceivingMethod = ReceivingMethod.Pickup;
            }

            // Reached when the server store matches the local one with no address. Re-setting
            // ActiveStore changes nothing, but promotions are still refreshed. For example, server
            // Pickup with store 5 and local store 3 gives (null, 5) through the branch above
            // instead.
            activeStoreToSet ??= ActiveStore;

            return (currentStoreToSet, activeStoreToSet);
        }

        private async Task<Result<StoreAddressResult, DomainError>> GetStoreAndAddress()
        {
            // Both requests are started before awaiting, so they run concurrently.
            var currentStore = _storeService.CurrentUserStore();
            var currentAddress = _userAddressService.CurrentAddress();

            await Task.WhenAll(currentStore, currentAddress);

            if (!currentStore.Result.IsSuccess || !currentAddress.Result.IsSuccess)
            {
                // Either failure is replaced by an UnknownError, so the original error does not
                // reach the caller.
                return Result.Failure<StoreAddressResult, DomainError>(new UnknownError());
            }

            var storeFromServer = currentStore.Result.Value.Item2;
            var addressFromServer = currentAddress.Result.Value;
            var receivingMethod = currentStore.Result.Value.Item1 ?? ReceivingMethod.RegionDefault;

            return Result.Success<StoreAddressResult, DomainError>(new StoreAddressResult(storeFromServer, addressFromServer, receivingMethod));
        }

        private async Task<Store> GetDeliveryRemoteStore(
            DeliveryAddress remoteAddress,
            Store remoteStore,
            bool appSessionStarted)
        {
            // The marker must be set before DeliveryAddress, so the observer sees the server's
            // address and skips re-uploading it.
            _remoteAddress = remoteAddress;
            DeliveryAddress = remoteAddress;
            var lat = DeliveryAddress.Coordinate.Lat;
            var lon = DeliveryAddress.Coordinate.Lon;

            // Stores for the location are requested only at session start; otherwise the empty
            // list leads straight to the server store.
            var storesForDeliveryLocation = appSessionStarted
                ? await _storeService.StoresForDeliveryLocation(lat, lon)
                : Result.Success<List<Store>, DomainError>(new List<Store>());

            // A non-empty location list without the server store wins: location stores [7, 9] with
            // server store 4 give 7, while server store 9 keeps 9.
            if (storesForDeliveryLocation.IsSuccess
                && storesForDeliveryLocation.Value is { Count: > 0 }
                && storesForDeliveryLocation.Value.Any(s => s.Id == remoteStore?.Id) == false)
            {
                return storesForDeliveryLocation.Value.First();
            }
            
            if (remoteStore != null)
            {
                return remoteStore;
            }

            // A null result leaves both stores unset, so SetCurrentAndActiveStore does nothing
            // after this report.
            DevAnalytics.Report("Ошибка при синхронизации магазинов");
            _logService.LogError(nameof(EcomContext), "Ошибка при синхронизации магазинов", LogType.ApiRequest, SystemType.ECom);

            return null;
        }
        
        private async Task SetCurrentAndActiveStore(Store currentStoreToSet, Store activeStoreToSet)
        {
            // The server is updated before the local store changes; the result of that call is not
            // checked.
            if (currentStoreToSet != null)
            {
                await _storeService.SetCurrentUserStore(currentStoreToSet, ReceivingMethod);
            }

            if (activeStoreToSet != null)
            {
                SetActiveStoreAndUpdatePromotions(activeStoreToSet);
            }
        }

        /// <summary>
        /// Uploads directly instead of relying on the observer. The store call's result is ignored,
        /// and handlers run only after the address upload succeeds.
        /// </summary>
        private async Task SetStoreAndUpdateCurrentAddress()
        {
            if (DeliveryAddress == null)
            {
                return;
            }
            
            var setStoreResult = _storeService.SetCurrentUserStore(ActiveStore, ReceivingMethod);
            
            var updateCurrentAddress = _userAddressService.UpdateCurrentAddress(DeliveryAddress);
            await Task.WhenAll(setStoreResult, updateCurrentAddress);

            if (updateCurrentAddress.Result.IsSuccess)
            {
                await Task.WhenAll(AfterAddressSet.GetInvocationList()
                        .OfType<Func<Task>>()
                        .Select(t => t())
                        .ToArray())
                    .ConfigureAwait(false);
            }
        }
        
        private void SetActiveStoreAndUpdatePromotions(Store store)
        {
            ActiveStore = store;
            // The admin context is resolved through the container at each call, and the promotion
            // refresh is not awaited.
            DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<IAdminContext>().UpdateExtraPromotions().SafeFireAndForget();
        }
    }
}
