/*
 * Lets the user choose which store the price checker uses, from the stores of the active ecom
 * city. Start queues a load that gets the device location, passes it (or null) to
 * IStoreService.AllCityShops, keeps the group whose key FiasId matches the active city, fills
 * PriceCheckerStores and preselects one store. Picking a store sets the Selected flags and
 * Address. Saving writes the selected store into the shared PriceCheckerContext and closes the
 * screen; on the first save, and when the admin config flag allows it, a login event is sent
 * first. State is set to InProgress while a load or save runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Addresses;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels;
using Lanmerio.Common.Ecom.Address;
using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels.Abstract;
using Lanmerio.Common.Ecom.PriceChecker.Dto;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.PersonalCabinet;
using AsyncAwaitBestPractices;

namespace Lanmerio.Common.Ecom.PriceChecker
{
    public class PriceCheckerAddressViewModel : ScreenViewModel
    {
        private readonly Parameter _parameter;

        private readonly IEcomContext _ecomContext;
        private readonly IInfoMessageService _infoMessageService;
        private readonly ILocationProvider _locationProvider;
        private readonly PriceCheckerContext _priceCheckerContext;
        private readonly PriceCheckerService _priceCheckerService;
        private readonly IStoreService _storeService;
        private readonly IAdminContext _adminContext;
        private readonly IUserContext _userContext;

        /// <summary>
        /// Emits one Unit on each OnRetryDeliveryCheck call.
        /// </summary>
        private readonly Subject<Unit> _deliveryCheckSubject = new Subject<Unit>();

        /// <summary>
        /// Emits one Unit on each OnLocateRegionAndDeliveryAddressClicked call.
        /// </summary>
        private readonly Subject<Unit> _locateRegionAndDeliveryAddressSubject = new Subject<Unit>();

        /// <summary>
        /// Store loads run through this queue via AddFindStoresToQueue, not by calling
        /// GetStoresForPriceChecker directly.
        /// </summary>
        private readonly TaskQueue _findAvailableStoresQueue = new TaskQueue();

        public string ErrorTitle { get; } = string.Empty;

        public string ErrorMessage { get; } = string.Empty;

        public string DifPricesWarningText { get; } = "Цены на товары в разных магазинах могут отличаться";

        /// <summary>
        /// Starts as InProgress and stays there until Start sets it to Default.
        /// </summary>
        private VisualState _state = VisualState.InProgress;
        public bool SaveEnabled { get; } = true;

        public UICommand CloseCommand { get; } = new UICommand();

        private DeliveryAddress? _lastSelectedAddressModel;

        /// <summary>
        /// The mapping function returns the parameter unchanged. OpenAddressSuggester triggers it
        /// with the current Address and the child FIAS ids of the active store's city.
        /// </summary>
        public readonly UICommand<
            AddressSuggestionViewModel.Parameter,
            AddressSuggestionViewModel.Parameter> OpenAddressSuggestorCommand
            = new UICommand<
                    AddressSuggestionViewModel.Parameter,
                    AddressSuggestionViewModel.Parameter>(p => p);

        public PriceCheckerAddressViewModel(
            Parameter parameter,
            IEcomContext ecomContext,
            IInfoMessageService infoMessageService,
            PriceCheckerContext priceCheckerContext,
            PriceCheckerService priceCheckerService,
            ILocationProvider locationProvider,
            IAdminContext adminContext,
            IUserContext userContext,
            IStoreService storeService)
        {
            _parameter = parameter;
            _ecomContext = ecomContext;
            _infoMessageService = infoMessageService;
            _priceCheckerContext = priceCheckerContext;
            _priceCheckerService = priceCheckerService;
            _locationProvider = locationProvider;
            _storeService = storeService;
            _adminContext = adminContext;
            _userContext = userContext;
        }

        public string SelectAddressText => "Выберите магазин";
        public string StreetHouseText => "Адресс магазина";
        public string SaveButtonText => "Сохранить";
        public string ErrorText => "Произошла ошибка";
        public string Retry => "Повторить";

        public string DeliveryTitle => "Список магазинов";

        public string NoDeliveryMessage => "В ближайшие дни нет доступной доставки";

        public string CannotGetStoresList => "Не удалось получить список магазинов";

        public VisualState State
        {
            get => _state;
            private set
            {
                // Like the other setters here, this raises PropertyChanged only when the value
                // really changes.
                if (_state == value) return;

                _state = value;
                RaisePropertyChanged();
            }
        }

        private string _address = string.Empty;

        public string Address
        {
            get => _address;
            set
            {
                // Comparison is ordinal and case-sensitive, so "abc" replaced by "ABC" counts as a
                // change.
                if (string.Equals(_address, value, StringComparison.Ordinal)) return;

                _address = value;
                RaisePropertyChanged();
            }
        }

        private ObservableRangeCollection<StoreItemViewModel> _priceCheckerStores = new ObservableRangeCollection<StoreItemViewModel>();

        public ObservableRangeCollection<StoreItemViewModel> PriceCheckerStores
        {
            get => _priceCheckerStores;
            set
            {
                // The load path changes the existing instance in place rather than assigning a new
                // one, so this setter is not part of a normal reload.
                if (Equals(_priceCheckerStores, value)) return;

                _priceCheckerStores = value;
                RaisePropertyChanged();
            }
        }

        private bool _tabBarVisible;

        public override bool TabBarVisible
        {
            get => _tabBarVisible;
            protected set
            {
                if (_tabBarVisible == value) return;

                _tabBarVisible = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The store load is fire-and-forget, so Start returns before any stores arrive. The load
        /// then sets State back to InProgress on its own.
        /// </summary>
        public override async Task Start()
        {
            await base.Start();

            State = VisualState.Default;
            AddFindStoresToQueue().SafeFireAndForget();
        }

        public void OnBackPressed()
        {
            // Before closing, records in the shared context that the screen was left while no
            // store was saved.
            if (_priceCheckerContext.HasActiveStore == false)
            {
                _priceCheckerContext.BackFromAddressWithNoStore = true;
            }
            CloseCommand.Trigger();
        }

        public void OpenAddressSuggester()
        {
            OpenAddressSuggestorCommand.Trigger(new AddressSuggestionViewModel.Parameter(Address, _ecomContext.ActiveStore.City.ChildFiasIds));
        }

        public void OnLocateRegionAndDeliveryAddressClicked()
        {
            _locateRegionAndDeliveryAddressSubject.OnNext(Unit.Default);
        }

        public void OnStoreSelected(StoreItemViewModel storeItemViewModel)
        {
            SelectStore(storeItemViewModel);
        }

        public void OnClose()
        {
            CloseCommand.Trigger();
        }

        /// <summary>
        /// Only the first item with Selected set is saved. If none is selected, nothing is written,
        /// the screen stays open and State returns to Default.
        /// </summary>
        public async void OnSaveClick()
        {
            State = VisualState.InProgress;

            var selected = PriceCheckerStores.FirstOrDefault(x => x.Selected);

            if (selected != null)
            {
                // The event is sent only when no store was saved yet, that is, on the first
                // choice. It is awaited, so the store is written only after the call finishes.
                if (_priceCheckerContext.PriceCheckerStore == null)
                {
                    if (_adminContext.AppConfig?.PriceCheckerMWEventsEnabled == true)
                    {
                        // OperatingSystem is the platform and version joined by a space, e.g.
                        // "Android 14". ClientId is empty when there is no profile.
                        var priceCheckerMiddleWareEventDto = new PriceCheckerMiddleWareEventDtoAfterOpenPricechecker
                        {
                            Name = "price_check_login",
                            ValueDto = new ValueAfterOpenPricecheckerDto
                            {
                                ClientId = _userContext.Profile?.ClientAccountId ?? string.Empty,
                                StoreId = selected.Store.Id.ToString(),
                                Device = Microsoft.Maui.Devices.DeviceInfo.Model,
                                OperatingSystem = Microsoft.Maui.Devices.DeviceInfo.Platform + " " + Microsoft.Maui.Devices.DeviceInfo.VersionString
                            }
                        };
                        await _priceCheckerService.Events(priceCheckerMiddleWareEventDto);
                    }
                }
                _priceCheckerContext.PriceCheckerStore = selected.Store;
                CloseCommand.Trigger();
            }

            State = VisualState.Default;
        }

        public void OnRetryDeliveryCheck()
        {
            _deliveryCheckSubject.OnNext(Unit.Default);
        }

        /// <summary>
        /// The item passed in can be a separate instance that is not in the list, as
        /// GetStoresForPriceChecker passes. For that reason the list is walked and items are
        /// matched by store Id, not by reference, so that only the item with the same Id ends up
        /// selected.
        /// </summary>
        private void SelectStore(StoreItemViewModel storeItemViewModel)
        {
            void SelectStoreInList(IReadOnlyList<StoreItemViewModel> stores, StoreItemViewModel selectedStore)
            {
                foreach (var storeItem in stores)
                {
                    storeItem.Selected = storeItem.Store.Id == selectedStore.Store.Id;
                }
            }

            storeItemViewModel.Selected = true;
            Address = storeItemViewModel.Address;

            SelectStoreInList(PriceCheckerStores, storeItemViewModel);
        }

        /// <summary>
        /// The load is enqueued with ConfigureAwait(false), so its continuation may resume off the
        /// calling context.
        /// </summary>
        private async Task AddFindStoresToQueue()
            => await _findAvailableStoresQueue
                .Enqueue(() => GetStoresForPriceChecker())
                .ConfigureAwait(false);

        private async Task GetStoresForPriceChecker()
        {
            State = VisualState.InProgress;
            var locationResult = await _locationProvider.GetLocation();

            // A failed location lookup is passed as null, and the shop list is still requested.
            var result = await _storeService.AllCityShops(locationResult.IsSuccess ? locationResult.Value : null);
            if (result.IsSuccess)
            {
                // Of the returned city groups, only the one whose FiasId equals the active store's
                // city is used. If none matches, the list is empty and nothing gets selected.
                var selectedCityStores =
                    result.Value.FirstOrDefault(g => g.Key.FiasId == _ecomContext.ActiveStore.City.FiasId)?.ToList()
                    ?? new List<Lanmerio.Common.Ecom.Address.Models.Store>();

                //These are the cases for initial start of app without pricechecker store
                //First check if found pricechecker saved store is in the city list
                //Then check if default in city and return
                //Otherwise just get the first one in the city
                var selectedStore =
                    selectedCityStores.FirstOrDefault(x => x.Id == _priceCheckerContext.PriceCheckerStore?.Id)
                    ?? selectedCityStores.FirstOrDefault(x => x.IsDefaultInCity)
                    ?? selectedCityStores.FirstOrDefault();

                // This item is built apart from the list. Its Selected flag is true only when it
                // matches the saved store, and it is used only to drive SelectStore.
                var storeItemViewModel = selectedStore == null
                    ? null
                    : new StoreItemViewModel(selectedStore, _priceCheckerContext.PriceCheckerStore?.Id == selectedStore.Id);

                // Every list item starts unselected. Selection is applied afterwards by
                // SelectStore.
                var storeItems = selectedCityStores
                    .Select(x => new StoreItemViewModel(x, false))
                    .ToList();

                // Without a location the list is sorted by store name. With one, the service's
                // order is kept.
                if (locationResult.IsFailure)
                {
                    storeItems = storeItems.OrderBy(x => x.Store.Name).ToList();
                }

                PriceCheckerStores.Clear();

                PriceCheckerStores.AddRange(storeItems);

                // Raised explicitly because the collection instance itself did not change.
                RaisePropertyChanged(nameof(PriceCheckerStores));

                if (storeItemViewModel != null)
                {
                    SelectStore(storeItemViewModel);

                    // First cannot fail here, because selectedStore came from the same
                    // selectedCityStores that built the list.
                    PriceCheckerStores.First(x => x.Store.Id == storeItemViewModel.Store.Id).Selected = true;
                }
            }
            else
            {
                // On failure the previous list stays in place and only a snackbar is shown.
                _infoMessageService.ShowSnackbar(CannotGetStoresList, SnackbarImage.Error);
            }

            State = VisualState.Default;
        }

        public class Parameter
        {
            public bool IsGeoEnabled { get; }

            /// <summary>
            /// Defaults IsGeoEnabled to false when no argument is given.
            /// </summary>
            public Parameter(bool isGeoEnabled = false)
            {
                IsGeoEnabled = isGeoEnabled;
            }
        }
    }
}
