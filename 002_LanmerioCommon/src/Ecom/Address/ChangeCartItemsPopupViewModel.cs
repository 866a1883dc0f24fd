/*
 * Backs the confirmation popup shown before the cart is changed by a new store or receiving
 * method. Parameter carries the choices made earlier. The apply command reads the currently
 * selected store and method from the address context and passes everything to
 * AddressChanger.Change. It then either shows the error in a snackbar or triggers CloseCommand.
 * State is InProgress while the change runs, and the command's subscription is disposed together
 * with CloseDisposable.
 */
using System;
using Lanmerio.Common.Addresses;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.Address.Models;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Extensions;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Ecom.Address
{
    public class ChangeCartItemsPopupViewModel : ScreenViewModel
    {
        /// <summary>
        /// Immutable bundle of the inputs to AddressChanger.Change that do not come from the
        /// address context. The last address and the product offer are optional and default to
        /// null.
        /// </summary>
        public class Parameter
        {
            public ReceivingMethod ChosenReceivingMethod { get; }
            public bool RegionSelectedManually { get; }
            public bool IsFirstTimeAddressSelection { get; }
            public DeliveryAddress LastSelectedAddressModel { get; }
            public ProductOffer ProductOffer { get; }

            public Parameter(ReceivingMethod chosenReceivingMethod, 
                bool regionSelectedManually, 
                bool isFirstTimeAddressSelection,
                DeliveryAddress lastSelectedAddressModel = null, 
                ProductOffer productOffer = null)
            {
                ChosenReceivingMethod = chosenReceivingMethod;
                RegionSelectedManually = regionSelectedManually;
                IsFirstTimeAddressSelection = isFirstTimeAddressSelection;
                LastSelectedAddressModel = lastSelectedAddressModel;
                ProductOffer = productOffer;
            }
        }

        /// <summary>
        /// The setter raises PropertyChanged only when the value actually changes, so repeated
        /// assignments do not refresh the view.
        /// </summary>
        public VisualState State {
            get => _state;
            private set
            {
                if (_state == value) return;
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        public string ChangeCartTitle => "Ваша корзина будет изменена";
        public string ChangeCartMessage => "Наличие товаров зависит\nот выбранного магазина";
        public string ChangeCartStayAtCurrentShopText => "Остаться в магазине";
        public string ChangeCartApplyChangeText => "Подтвердить переход";
        
        /// <summary>
        /// Command for the confirm button; its handler is attached in the constructor.
        /// </summary>
        public UICommand ChangeCartApplyChangeCommand
        {
            get => _changeCartApplyChangeCommand;
            private set
            {
                if (Equals(_changeCartApplyChangeCommand, value)) return;
                _changeCartApplyChangeCommand = value;
                RaisePropertyChanged(nameof(ChangeCartApplyChangeCommand));
            }
        }

        public UICommand CloseCommand 
        {
            get => _closeCommand;
            private set
            {
                if (Equals(_closeCommand, value)) return;
                _closeCommand = value;
                RaisePropertyChanged(nameof(CloseCommand));
            }
        }
        
        private readonly IAddressContext _addressContext;
        private readonly AddressChanger _addressChanger;
        private readonly IInfoMessageService _infoMessageService;
        private readonly Parameter _parameter;

        private VisualState _state = VisualState.Default;
        private UICommand _changeCartApplyChangeCommand = new UICommand();
        private UICommand _closeCommand = new UICommand();

        /// <summary>
        /// Parameter is stored as given, and its values are read only when the apply command runs.
        /// </summary>
        public ChangeCartItemsPopupViewModel(Parameter parameter, 
            IAddressContext addressContext, 
            IInfoMessageService infoMessageService, 
            AddressChanger addressChanger)
        {
            _parameter = parameter;
            _addressContext = addressContext;
            _infoMessageService = infoMessageService;
            _addressChanger = addressChanger;
            
            // The async handler is wrapped by PerformDebouncingTask; Subscribe activates it, and
            // AddTo ties the subscription's lifetime to CloseDisposable.
            ChangeCartApplyChangeCommand
                .PerformDebouncingTask(async () =>
                {
                    // Store and method are read from the address context at the moment of the tap,
                    // not from Parameter, so the latest selection is used.
                    var store = _addressContext.SelectedReceivingMethod.SelectedStore.Store;
                    var receivingMethod = _addressContext.SelectedReceivingMethod.ReceivingMethod;
                    State = VisualState.InProgress;
    
                    var operationResult = await _addressChanger.Change(
                        store, 
                        receivingMethod,
                        _parameter.RegionSelectedManually,
                        _parameter.IsFirstTimeAddressSelection,
                        _parameter.ProductOffer,
                        _parameter.LastSelectedAddressModel
                    );
                    
                    // State returns to Default before the result is checked, on both success and
                    // failure.
                    State = VisualState.Default;
                    
                    if (operationResult.IsFailure)
                    {
                        // The error text is the user-facing message produced by AddressChanger.
                        _infoMessageService.ShowSnackbar(operationResult.Error, SnackbarImage.Error);
                    }
                    else
                    {
                        // Closing happens only on success, so after a failure the popup stays open
                        // and the user can tap again.
                        CloseCommand.Trigger();
                    }
                })
                .Subscribe()
                .AddTo(CloseDisposable);
        }
    }
}
