/*
 * Shows the details of one loyalty operation that is not a purchase, with most values read
 * straight from the PurchaseItemViewModel passed in Parameter. The constructor formats the time
 * and switches to Error state when the history screen reported a lost connection. Start then looks
 * up the operation's store by external id and fills the store name, address and map location. The
 * store section appears only after all three are set.
 */
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase.FeedItems;
using Lanmerio.Common.Profile.Stores.Repositories;
using Lanmerio.Common.Navigation;
using Microsoft.Maui.Devices.Sensors;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase
{
    public sealed class OperationDetailsViewModel : ScreenViewModel
    {
        private readonly PurchaseItemViewModel _purchaseItemVM;
        private readonly IStoreRepository _storeRepo;
        private readonly ILoyaltyManager _loyaltyManager;
        private readonly UrlNavigationHandler _urlNavigationHandler;
        /// <summary>
        /// Stays Default unless the history screen passed IsConnectionLost. Nothing here sets it
        /// back.
        /// </summary>
        private VisualState _visualState = VisualState.Default;
        private string _storeName;
        private string _storeAddress;
        private Location _storeLocation;

        public string Title
            => _purchaseItemVM.OperationName;

        public VisualState State
        {
            get => _visualState;
            private set
            {
                if (_visualState == value)
                    return;

                _visualState = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        public string Amount
            => _purchaseItemVM.Amount;

        public string FormattedTime { get; }

        public QualifiedLoyaltyOperationType OperationType
            => _purchaseItemVM.OperationType;

        /// <summary>
        /// The points icon is hidden for purchases and orders only; every other operation type
        /// shows it.
        /// </summary>
        public bool HasPointIcon
            => OperationType is not QualifiedLoyaltyOperationType.Purchase and not QualifiedLoyaltyOperationType.Order;

        public bool HasPurchasePoints
            => _purchaseItemVM.HasPoints;

        public bool HasPurchaseEPoints
            => _purchaseItemVM.HasEPoints;

        public bool HasStamps
            => _purchaseItemVM.HasStamps;

        public string PurchasePoints
            => _purchaseItemVM.Points;

        public string PurchaseEPoints
            => _purchaseItemVM.EPoints;

        public string Stamps
            => _purchaseItemVM.Stamps;

        public string ConnectionErrorText
            => _loyaltyManager.ConnectionErrorText;

        public string ConnectionErrorImage
            => _loyaltyManager.ConnectionErrorImage;

        /// <summary>
        /// Derived from the three store properties, so each of their setters also raises a change
        /// notification for it.
        /// </summary>
        public bool HasStoreInfo
            => StoreName != null && StoreAddress != null && StoreLocation != null;

        public string StoreName
        {
            get => _storeName;
            private set
            {
                if (_storeName == value)
                    return;

                _storeName = value;
                RaisePropertyChanged(nameof(HasStoreInfo));
                RaisePropertyChanged(nameof(StoreName));
            }
        }

        public string StoreAddress
        {
            get => _storeAddress;
            private set
            {
                if (_storeAddress == value)
                    return;

                _storeAddress = value;
                RaisePropertyChanged(nameof(HasStoreInfo));
                RaisePropertyChanged(nameof(StoreAddress));
            }
        }

        public Location StoreLocation
        {
            get => _storeLocation;
            private set
            {
                if (_storeLocation == value)
                    return;

                _storeLocation = value;
                RaisePropertyChanged(nameof(HasStoreInfo));
                RaisePropertyChanged(nameof(StoreLocation));
            }
        }

        public OperationDetailsViewModel(
            Parameter parameter,
            IStoreRepository storeRepo,
            ILoyaltyManager loyaltyManager,
            UrlNavigationHandler urlNavigationHandler)
        {
            _purchaseItemVM = parameter.PurchaseItemVM;
            _storeRepo = storeRepo;
            _loyaltyManager = loyaltyManager;
            _urlNavigationHandler = urlNavigationHandler;
            // Formatted with the current culture: day without leading zero, full month name,
            // four-digit year, then 24-hour time.
            FormattedTime = $"{_purchaseItemVM.LoyaltyProgramPurchase.OperationTime:d MMMM yyyy, HH:mm}";
            if (parameter.IsConnectionLost)
                State = VisualState.Error;
        }

        public class Parameter
        {
            public PurchaseItemViewModel PurchaseItemVM { get; }
            public bool IsConnectionLost { get; }

            public Parameter(PurchaseItemViewModel purchaseItemVM, bool isConnectionLost)
            {
                PurchaseItemVM = purchaseItemVM;
                IsConnectionLost = isConnectionLost;
            }
        }

        /// <summary>
        /// Leaves the store section hidden when the operation has no store external id or the store
        /// lookup fails.
        /// </summary>
        public override async Task Start()
        {
            await base.Start();
            if (_purchaseItemVM.LoyaltyProgramPurchase.StoreExternalId == null)
                return;
            var storeResult = await _storeRepo.FromCacheOrApiByExternalIdAsync(_purchaseItemVM.LoyaltyProgramPurchase.StoreExternalId.Value);

            if (storeResult.IsFailure)
                return;

            StoreName = storeResult.Value.Name;
            StoreAddress = storeResult.Value.Address;
            // StoreLocation is set last, so HasStoreInfo turns true only on this assignment, after
            // name and address are in place.
            StoreLocation = new Location(storeResult.Value.Latitude, storeResult.Value.Longitude);
        }

        /// <summary>
        /// Passes a tapped link to the shared URL handler, as the history screen does.
        /// </summary>
        public void HandleLink(string url)
        {
            _urlNavigationHandler.HandleUrl(url);
        }
    }
}
