/*
 * Drives a screen widget that shows how the user will receive an order (a delivery kind or a store
 * pickup kind), the address or store text for it, and a list of selectable methods. Data comes
 * from the repository's receive-method response in LoadReceiveMethods, and from the shared
 * e-commerce context in UpdateReceivingMethod. UpdateReceivingMethod runs on context changes once
 * Start has subscribed, then requests a reload to match the server. Commands are the entry points:
 * constructor pipelines throttle them onto the main thread before running the matching method.
 * Picking a method either switches between two delivery kinds in place or opens address selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.Address;
using Lanmerio.Common.Ecom.Address.DTO;
using Lanmerio.Common.Ecom.Address.Models;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.Home;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Ecom.Address
{
    public class ReceiveMethodSelectElementViewModel : ElementViewModel
    {
        /// <summary>
        /// Default means a method and a non-empty address text are both known; Empty covers every
        /// other outcome, including load failures.
        /// </summary>
        public enum VisualState
        {
            Default,
            Empty
        }

        /// <summary>
        /// InProgress is set only while a delivery-to-delivery switch is being saved on the server.
        /// </summary>
        public enum GlobalVisualState
        {
            Default,

            InProgress,

            Invalid
        }

        private readonly IEcomContext _ecomContext;
        private readonly StoreRepository _storeRepository;
        private readonly Lanmerio.Common.Ecom.Cart.Cart _cart;

        /// <summary>
        /// Public mutable field rather than a property, so changing it after binding raises no
        /// change notification.
        /// </summary>
        public string EmptyButtonText = "Выбрать адрес";

        /// <summary>
        /// Starts as Empty so the widget shows its prompt until the first successful load sets
        /// Default.
        /// </summary>
        private VisualState _state = VisualState.Empty;
        private GlobalVisualState _globalState;

        private string _addressText = string.Empty;
        private ReceiveMethodSelectElementItemViewModel? _selectedReceiveMethod;

        public ObservableRangeCollection<ReceiveMethodSelectElementItemViewModel> ReceiveMethods { get; } = new();
        public UICommand OpenAddressSelectionDefaultCommand { get; } = new();


        public UICommand<AddressViewModel.Parameter> OpenAddressSelectionCommand { get; } = new();

        public UICommand<ReceiveMethodSelectElementItemViewModel> SelectReceiveMethodCommand { get; } = new();

        public UICommand OpenFavoritesCommand { get; } = new();

        public UICommand LoadReceiveMethodsCommand { get; } = new();

        public UICommand UpdateReceiveMethodsCommand { get; } = new();

        public UICommand<ReceiveMethodSelectElementItemViewModel> ShowReceiveMethodCommand { get; } = new();

        public UICommand ShowLastReceiveMethodCommand { get; } = new();

        /// <summary>
        /// Static, so one trigger is seen by subscribers of every instance; LoadReceiveMethods
        /// fires it on each of its exit paths.
        /// </summary>
        public static UICommand ReceiveMethodsSelectUpdated { get; } = new();

        /// <summary>
        /// Fixed at construction from the parent screen type and passed on to address selection; it
        /// also picks EmptyText and FavoritesIconVisible.
        /// </summary>
        private AddressViewModel.NavigatedFrom NavigatedFrom { get; }

        public ReceiveMethodSelectElementViewModel(
            ScreenViewModel parentViewModel,
            IEcomContext ecomContext,
            StoreRepository storeRepository,
            Lanmerio.Common.Ecom.Cart.Cart cart) : base(parentViewModel)
        {
            _ecomContext = ecomContext;
            _storeRepository = storeRepository;
            _cart = cart;

            NavigatedFrom = ParentViewModel is HomeViewModel
                ? AddressViewModel.NavigatedFrom.Home
                : ParentViewModel is CartScreenViewModel
                    ? AddressViewModel.NavigatedFrom.Cart
                    : ParentViewModel is CatalogViewModel
                        ? AddressViewModel.NavigatedFrom.Catalog
                        : AddressViewModel.NavigatedFrom.Unknown;

            // Rapid taps are debounced, so only the last selection in a burst reaches
            // OnMethodSelected.
            SelectReceiveMethodCommand
                .Debounce(2000)
                .ObserveOn(MainThread.Scheduler)
                .PerformDebouncingTask(OnMethodSelected)
                .Subscribe()
                .AddTo(Disposables);

            OpenAddressSelectionDefaultCommand
                .ObserveOn(MainThread.Scheduler)
                .PerformDebouncingTask(_ =>
                {
                    // Opens address selection for the method currently held in the context, unlike
                    // OnMethodSelected, which passes the newly tapped one.
                    OpenAddressSelectionCommand.Trigger(new AddressViewModel.Parameter(_ecomContext.ReceivingMethod,
                        NavigatedFrom, null));
                    return Task.CompletedTask;
                })
                .Subscribe()
                .AddTo(Disposables);

            // Sample emits at most the latest trigger per one-second window, so several triggers
            // in quick succession cause a single load.
            LoadReceiveMethodsCommand
                .Sample(TimeSpan.FromSeconds(1))
                .ObserveOn(MainThread.Scheduler)
                .PerformDebouncingTask(_ => LoadReceiveMethods())
                .Subscribe()
                .AddTo(Disposables);

            // Throttled the same way; the ReceivingMethod and ActiveStore changes and
            // AfterAddressSet subscribed in Start all funnel through here.
            UpdateReceiveMethodsCommand
                .Sample(TimeSpan.FromSeconds(1))
                .ObserveOn(MainThread.Scheduler)
                .PerformDebouncingTask(_ => UpdateReceivingMethod())
                .Subscribe()
                .AddTo(Disposables);
        }

        public VisualState State
        {
            get => _state;
            private set
            {
                if (_state == value)
                    return;

                _state = value;
                // IsReceiveMethodSelected is derived from State and has no setter of its own, so
                // its change must be announced here.
                RaisePropertyChanged(nameof(IsReceiveMethodSelected));
                RaisePropertyChanged(nameof(State));
            }
        }

        public GlobalVisualState GlobalState
        {
            get => _globalState;
            private set
            {
                if (_globalState == value)
                    return;

                _globalState = value;
                RaisePropertyChanged(nameof(GlobalState));
            }
        }

        public string EmptyText
        {
            get
            {
                // Only the Home screen gets the text that also mentions store pickup; every other
                // origin, Unknown included, gets the default text.
                return NavigatedFrom switch
                {
                    AddressViewModel.NavigatedFrom.Home =>
                        "Чтобы смотреть актуальные цены,\nукажите адрес доставки или магазин самовывоза",
                    _ => "Чтобы смотреть актуальные цены,\nукажите адрес и способ доставки"
                };
            }
        }

        public string AddressText
        {
            get => _addressText;
            private set
            {
                // Ordinal comparison suppresses a notification when the same text is assigned
                // again after a reload.
                if (string.Equals(_addressText, value, StringComparison.Ordinal))
                    return;

                _addressText = value;
                RaisePropertyChanged(nameof(AddressText));
            }
        }

        public bool FavoritesIconVisible => NavigatedFrom == AddressViewModel.NavigatedFrom.Home;

        /// <summary>
        /// True only in Default, which LoadReceiveMethods and UpdateReceivingMethod set only when a
        /// method is selected and the address text is non-empty.
        /// </summary>
        public bool IsReceiveMethodSelected => State == VisualState.Default;

        public ReceiveMethodSelectElementItemViewModel? SelectedReceiveMethod
        {
            get => _selectedReceiveMethod;
            private set
            {
                if (Equals(_selectedReceiveMethod, value))
                    return;

                _selectedReceiveMethod = value;

                RaisePropertyChanged(nameof(SelectedReceiveMethod));
            }
        }

        public override async Task Start()
        {
            // The first load is awaited before the context subscriptions are made.
            await base.Start();
            await LoadReceiveMethods();
            _ecomContext.OnPropertyChanges(e => e.ReceivingMethod)
                .Subscribe(a => { UpdateReceiveMethodsCommand.Trigger(); })
                .AddTo(Disposables);

            _ecomContext.OnPropertyChanges(e => e.ActiveStore)
                .Subscribe(a => { UpdateReceiveMethodsCommand.Trigger(); })
                .AddTo(Disposables);

            // The wrapper removes the handler from AfterAddressSet when Disposables is disposed.
            _ecomContext.AfterAddressSet += new EBind.DisposableDelegate<Func<Task>>(() =>
                    {
                        UpdateReceiveMethodsCommand.Trigger();
                        return Task.CompletedTask;
                    },
                    d => _ecomContext.AfterAddressSet -= d)
                .AddTo(Disposables);
        }

        public override async Task OnResumed()
        {
            await base.OnResumed();
            // Goes through the sampled command rather than calling LoadReceiveMethods directly, so
            // it is throttled with other load requests.
            LoadReceiveMethodsCommand.Trigger();
        }

        public async Task LoadReceiveMethods()
        {
            // The repository serves a copy up to five seconds old, so calls in close succession
            // may not reach the service.
            Result<ReceiveMethodsResponseDTO, DomainError> result = await _storeRepository.ReceiveMethods();

            // A failed call, a server flag saying no method is set, or a null or empty list each
            // leave the widget Empty.
            if (result.IsFailure || !result.Value.Data.IsReceiveMethodSet || result.Value.Data.ReceiveMethods.IsNullOrEmpty())
            {
                State = VisualState.Empty;
                ReceiveMethodsSelectUpdated.Trigger();
                return;
            }

            // Only the first entry flagged as selected is used; if none is flagged the widget is
            // Empty.
            ReceiveMethodsResponseReceiveMethodDTO? selectedRM =
                result.Value.Data.ReceiveMethods.FirstOrDefault(rm => rm.IsSelectedMethod);
            if (selectedRM == null)
            {
                State = VisualState.Empty;
                ReceiveMethodsSelectUpdated.Trigger();
                return;
            }

            if (selectedRM.ReceiveMethod.IsDelivery())
            {
                // Falls back from the server's delivery address to the context's, then to an empty
                // string, which later yields the Empty state.
                AddressText = selectedRM.DeliveryInfo?.Address ?? _ecomContext.DeliveryAddress?.AddressLine ?? string.Empty;
            }
            else
            {
                // For any non-delivery method other than Pickup or CarPickup this returns an empty
                // string, which makes the widget Empty below.
                AddressText = StoreNameToAddressText(selectedRM.ReceiveMethod, result.Value.Data.Store.Name);
            }
           
            // OrderBy is stable, so express delivery moves to the top and the rest keep the
            // server's order; for a list of Delivery, Pickup, ExpressDelivery the result is
            // ExpressDelivery, Delivery, Pickup.
            IOrderedEnumerable<ReceiveMethodSelectElementItemViewModel> receiveMethodSelectElementItemViewModels =
                result.Value.Data.ReceiveMethods.Select(rm => new ReceiveMethodSelectElementItemViewModel(
                        title: ReceiveMethodToTitle(rm.ReceiveMethod),
                        description: ReceiveMethodToDescription(rm),
                        receiveMethod: rm.ReceiveMethod))
                    .OrderBy(n => n.ReceiveMethod == ReceivingMethod.ExpressDelivery ? 0 : 1);

            // The list is rebuilt in full on every successful load, so items from an earlier load
            // never survive.
            ReceiveMethods.Clear();
            ReceiveMethods.AddRange(receiveMethodSelectElementItemViewModels);
            // Matches by method value, so the new item is found even though these are fresh
            // view-model instances.
            SelectedReceiveMethod = ReceiveMethods.FirstOrDefault(rm => rm.ReceiveMethod == selectedRM.ReceiveMethod);

            if (SelectedReceiveMethod == null || string.IsNullOrEmpty(AddressText))
            {
                State = VisualState.Empty;
                ReceiveMethodsSelectUpdated.Trigger();
                return;
            }

            State = VisualState.Default;

            // Asks the view to show the selected item; this happens only on the Default path.
            ShowReceiveMethodCommand.Trigger(SelectedReceiveMethod);
            ReceiveMethodsSelectUpdated.Trigger();
        }

        private async Task UpdateReceivingMethod()
        {
            // RegionDefault means no user choice is held locally, so the state is cleared and the
            // server list is asked for.
            if (_ecomContext.ReceivingMethod == ReceivingMethod.RegionDefault)
            {
                State = VisualState.Empty;
                LoadReceiveMethodsCommand.Trigger();
                return;
            }

            if (_ecomContext.ReceivingMethod.IsDelivery())
            {
                // Uses only the context's address here, not the server response.
                AddressText = _ecomContext.DeliveryAddress?.AddressLine ?? string.Empty;
            }
            else
            {
                AddressText = StoreNameToAddressText(_ecomContext.ReceivingMethod, _ecomContext.ActiveStore.Name);
            }

            // Matches against the list from the last load; if that list lacks the context's
            // method, this yields null and the state goes Empty.
            SelectedReceiveMethod =
                ReceiveMethods.FirstOrDefault(rm => rm.ReceiveMethod == _ecomContext.ReceivingMethod);

            if (SelectedReceiveMethod != null &&
                !string.IsNullOrEmpty(AddressText))
            {
                State = VisualState.Default;
            }
            else
            {
                State = VisualState.Empty;
            }

            // Always ends with a reload so the list and the server's selection replace these
            // locally derived values.
            LoadReceiveMethodsCommand.Trigger();
        }

        private async Task OnMethodSelected(ReceiveMethodSelectElementItemViewModel newSelectedMethodItemViewModel)
        {
            // The in-place path applies only when both the current and the new method are delivery
            // kinds and they differ; every other pick opens address selection.
            if (_ecomContext.ReceivingMethod.IsDelivery() && newSelectedMethodItemViewModel.ReceiveMethod.IsDelivery() &&
                _ecomContext.ReceivingMethod != newSelectedMethodItemViewModel.ReceiveMethod)
            {
                // если выбираем между делевери и  курьер, то просто подтверждаем новый адрес (по сути тот же)
                GlobalState = GlobalVisualState.InProgress;

                // Saved with the current active store and the new method; on failure the context
                // keeps its old method and the progress state is still reset.
                var result =
                    await _ecomContext.SaveOnServer(_ecomContext.ActiveStore,
                        newSelectedMethodItemViewModel.ReceiveMethod);
                if (result.IsSuccess)
                {
                    // The context is changed only after the server accepts the save.
                    _ecomContext.ReceivingMethod = newSelectedMethodItemViewModel.ReceiveMethod;
                    // Re-applies the same delivery address so its change notification fires for
                    // the new method.
                    _ecomContext.UpdateDeliveryAddressWithNotify(_ecomContext.DeliveryAddress);

                    // Adult products are removed from the cart before the widget is refreshed.
                    await _cart.ClearAllAdultProducts();
                    await UpdateReceivingMethod();
                }

                GlobalState = GlobalVisualState.Default;

                return;
            }

            OpenAddressSelectionCommand.Trigger(new AddressViewModel.Parameter(newSelectedMethodItemViewModel.ReceiveMethod,
                NavigatedFrom, null));
        }

        /// <summary>
        /// Any method not listed, RegionDefault included, falls back to the same title as Delivery.
        /// </summary>
        private string ReceiveMethodToTitle(ReceivingMethod receiveMethod)
            => receiveMethod switch
            {
                ReceivingMethod.ExpressDelivery => "Экспресс",
                ReceivingMethod.Delivery => "Доставка",
                ReceivingMethod.Pickup => "Самовывоз",
                ReceivingMethod.CarPickup => "Авто",
                _ => "Доставка"
            };

        /// <summary>
        /// Express shows its minutes only when ExpressTime is present, for example 30 gives the
        /// prefix, 30 and the minutes unit; other kinds show the server's time text, and the pickup
        /// kinds use fixed fallback text when it is missing.
        /// </summary>
        private string ReceiveMethodToDescription(ReceiveMethodsResponseReceiveMethodDTO dto)
            => dto.ReceiveMethod switch
            {
                ReceivingMethod.ExpressDelivery => 
                dto.DeliveryInfo?.ExpressTime == null ? string.Empty : ("за " + $"{dto.DeliveryInfo.ExpressTime} мин"),
                ReceivingMethod.Delivery => dto.DeliveryInfo?.Time ?? "",
                ReceivingMethod.Pickup => dto.DeliveryInfo?.Time ?? "бесплатно",
                ReceivingMethod.CarPickup => dto.DeliveryInfo?.Time ?? "с парковки",
                _ => string.Empty
            };

        /// <summary>
        /// Only the two pickup kinds produce text; any other method yields an empty string.
        /// </summary>
        private string StoreNameToAddressText(ReceivingMethod receivingMethod, string storeName)
            => receivingMethod switch
            {
                ReceivingMethod.Pickup => $"Самовывоз: ГИПЕРМИР {storeName}",
                ReceivingMethod.CarPickup => $"ГИПЕРМИР Авто: {storeName}",
                _ => string.Empty
            };

        /// <summary>
        /// Immutable item for one entry in ReceiveMethods; its values are fixed when
        /// LoadReceiveMethods builds it.
        /// </summary>
        public class ReceiveMethodSelectElementItemViewModel
        {
            public ReceiveMethodSelectElementItemViewModel(
                string title,
                string description,
                ReceivingMethod receiveMethod)
            {
                Title = title;
                Description = description;
                ReceiveMethod = receiveMethod;
                // The icon appears only on the express delivery item.
                IconVisible = receiveMethod == ReceivingMethod.ExpressDelivery;
            }

            public string Title { get; }
            public string Description { get; }
            public ReceivingMethod ReceiveMethod { get; }

            public bool IconVisible { get; }
        }
    }
}
