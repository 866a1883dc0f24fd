/*
 * Loads and exposes the detail screen for one loyalty operation opened from the history feed. The
 * constructor only stores its arguments; Start does the work. It fetches the transaction details,
 * turns each amount into display text for SumDetailsViewModel and fills LoyaltyProducts. It then
 * looks up the store to fill the address and map location. State drives the view: it starts as
 * InProgress and ends as Default, or as Error when the caller reported a lost connection. Title,
 * the date caption and analytics on resume depend on the type and source of the wrapped
 * PurchaseItemViewModel.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase.FeedItems;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase.TransactionDetails.Repository;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.Profile.Stores.Repositories;
using Location = Microsoft.Maui.Devices.Sensors.Location;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.LoyaltyProgram.Models;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase;

public sealed class PurchaseDetailsViewModel : ScreenViewModel
{
    private readonly PurchaseItemViewModel _purchaseItemViewModel;
    /// <summary>
    /// Copied from Parameter at construction and checked only once, in Start. It reflects
    /// connectivity when the screen was opened, not later.
    /// </summary>
    private readonly bool IsConnectionLost;
    private readonly IStoreRepository _storeRepository;
    private readonly IAdminContext _adminContext;
    private readonly ILoyaltyManager _loyaltyManager;
    private readonly ITransactionDetailsRepository _transactionDetailsRepository;
    private readonly IEcomImageLinkProvider _ecomImageLinkProvider;
    private readonly UrlNavigationHandler _urlNavigationHandler;
    private string _storeAddressTitle;
    private string _storeAddress;
    private Location _storeLocation;
    private VisualState _state = VisualState.InProgress;
    /// <summary>
    /// Shown until details arrive. It stays "-" if the details request fails.
    /// </summary>
    private string _receiveDateTime = "-";


    public ObservableRangeCollection<LoyaltyProductViewModel> LoyaltyProducts { get; } = new();
    public UICommand OpenDelayedPointsInfoCommand { get; } = new();
    public UICommand<ProductDetailsViewModel.Parameter> NavigateToProductDetailsCommand { get; } = new();
  
    
    public PurchaseDetailsViewModel(Parameter parameter, SumDetailsSectionViewModel sumDetailsViewModel, IAdminContext adminContext,
        IStoreRepository storeRepository, ITransactionDetailsRepository transactionDetailsRepository, IEcomImageLinkProvider ecomImageLinkProvider,
        ILoyaltyManager loyaltyManager, UrlNavigationHandler urlNavigationHandler)
    {
        _purchaseItemViewModel = parameter.PurchaseItemViewModel;
        _storeRepository = storeRepository;
        _adminContext = adminContext;
        _transactionDetailsRepository = transactionDetailsRepository;
        _ecomImageLinkProvider = ecomImageLinkProvider;
        _loyaltyManager = loyaltyManager;
        _urlNavigationHandler = urlNavigationHandler;
        IsConnectionLost = parameter.IsConnectionLost;
        SumDetailsViewModel = sumDetailsViewModel;
    }

    public VisualState State { get => _state; private set => RaiseAndSetIfChanged(ref _state, value); }

    /// <summary>
    /// For example, an Order with TransactionId "42" is titled "Заказ №42". Types other than
    /// Purchase and Order fall back to the item's own OperationName.
    /// </summary>
    public string Title
        => _purchaseItemViewModel.OperationType switch
        {
            QualifiedLoyaltyOperationType.Purchase => "Покупка в магазине",
            QualifiedLoyaltyOperationType.Order => $"Заказ №{_purchaseItemViewModel.TransactionId}",
            _ => _purchaseItemViewModel.OperationName
        };

    public string ConnectionErrorText => _loyaltyManager.ConnectionErrorText;

    public string ConnectionErrorImage => _loyaltyManager.ConnectionErrorImage;

    /// <summary>
    /// The purchase caption applies only when IsPurchase matches the source code. Every other
    /// source gets the delivery caption.
    /// </summary>
    public string ReceiveDateTimeTitle => IsPurchase() ? "Дата и время покупки" : "Дата и время доставки";

    public string ReceiveDateTime
    {
        get => _receiveDateTime;
        private set => RaiseAndSetIfChanged(ref this._receiveDateTime, value);
    }

    /// <summary>
    /// True only after a successful store lookup sets all three values. This flag has no backing
    /// field, so each of the three setters raises its change as well.
    /// </summary>
    public bool HasStoreInfo => StoreAddressTitle != null && StoreAddress != null && StoreLocation != null;

    public string StoreAddressTitle
    {
        get => _storeAddressTitle;
        private set
        {
            if (string.Equals(_storeAddressTitle, value, StringComparison.Ordinal))
                return;

            _storeAddressTitle = value;
            this.RaisePropertyChanged(nameof(HasStoreInfo));
            this.RaisePropertyChanged(nameof(StoreAddressTitle));
        }
    }

    public string StoreAddress
    {
        get => _storeAddress;
        private set
        {
            if (string.Equals(_storeAddress, value, StringComparison.Ordinal))
                return;

            _storeAddress = value;
            this.RaisePropertyChanged(nameof(HasStoreInfo));
            this.RaisePropertyChanged(nameof(StoreAddress));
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
            this.RaisePropertyChanged(nameof(HasStoreInfo));
            this.RaisePropertyChanged(nameof(StoreLocation));
        }
    }

    public string ProductsTitle => "Товары";

    public string ProductCount =>
        $"{LoyaltyProducts.Count} {GrammarHelper.DeclineNoun(LoyaltyProducts.Count, "товар", "товара", "товаров")}";

    public SumDetailsSectionViewModel SumDetailsViewModel { get; }

    protected override string ScreenName => "history_order_composition_screen";

    public override async Task Start()
    {
        await base.Start();

        // Without a store id, both requests are skipped. Products, sums and store info stay empty,
        // and the screen simply shows Default.
        if (_purchaseItemViewModel.StoreExternalId is null)
        {
            State = VisualState.Default;
            return;
        }

        // Checked after the store id, so an operation without a store never shows the error state.
        if (IsConnectionLost)
        {
            State = VisualState.Error;
            return;
        }

        var deatailsResult = await _transactionDetailsRepository.GetPurchaseDetails(_purchaseItemViewModel.TransactionId);
        // On failure the sum section is never initialized and ReceiveDateTime stays "-". The store
        // lookup below still runs.
        if (deatailsResult.IsSuccess)
        {
            // A missing config at any level counts as false. That hides stamps both in the product
            // rows and in the stamp lines below.
            var showStamps = _adminContext.AppConfig?.StampsConfig?.ShowStampsInHistory ?? false;
            LoyaltyProducts.AddRange(deatailsResult.Value.Products.Select(x =>
                new LoyaltyProductViewModel(x, showStamps, _ecomImageLinkProvider)));

            var resultSum = $"{deatailsResult.Value.Amount:N2}" + " ₽";
            // Added amounts get a "+" prefix. A zero becomes an empty string, and
            // SumDetailsSectionViewModel hides a row when its string is empty.
            var addedPoints = deatailsResult.Value.AddedPoints != decimal.Zero ? $"+{deatailsResult.Value.AddedPoints:N2}" : string.Empty;
            var addedExpressPoints = deatailsResult.Value.AddedExpressPoints != decimal.Zero ? $"+{deatailsResult.Value.AddedExpressPoints:N2}" : string.Empty;
            // The int cast truncates, so 3.7 stamps shows as "+3". When showStamps is false the
            // string is empty whatever the count.
            var addedStamps = showStamps && deatailsResult.Value.AddedStamps != decimal.Zero ? $"+{(int)deatailsResult.Value.AddedStamps}" : string.Empty;
            // Removed amounts get no prefix, so the sign shown is whatever the service returned.
            var spentPoints = deatailsResult.Value.RemovedPoints != decimal.Zero ? $"{deatailsResult.Value.RemovedPoints:N2}" : string.Empty;
            var spentExpressPoints = deatailsResult.Value.RemovedExpressPoints != decimal.Zero ? $"{deatailsResult.Value.RemovedExpressPoints:N2}" : string.Empty;
            var spentStamps = showStamps && deatailsResult.Value.RemovedStamps != decimal.Zero ? $"{(int)deatailsResult.Value.RemovedStamps}" : string.Empty;
            // Only strictly positive delayed points are shown. The other amounts are tested with
            // != 0 instead.
            var delayedPoints = (deatailsResult.Value.DelayedPoints > decimal.Zero) ? "+" + deatailsResult.Value.DelayedPoints.ToPointsString("### ##0.00", false) : string.Empty;
            // For a book date of 5 March this gives "с 05.03". No date gives an empty string.
            var delayedPointsBookDate = deatailsResult.Value.DelayedPointsBookDate.HasValue ? $"с {deatailsResult.Value.DelayedPointsBookDate:dd.MM}" : string.Empty;
            
            // "MMMM" takes the month name from the current culture.
            ReceiveDateTime = $"{deatailsResult.Value.ReceivingDateTime:dd MMMM yyyy, HH:mm}";

            // All nine arguments are strings, so the order must match Initialize's parameter list.
            // A swap would compile but fill the wrong rows.
            SumDetailsViewModel.Initialize(resultSum, addedPoints, addedExpressPoints, addedStamps, spentPoints, spentExpressPoints, spentStamps, delayedPoints, delayedPointsBookDate);
        }

        // Value cannot throw here, because the null case returned at the top of Start.
        var storeResult = await _storeRepository.FromCacheOrApiByExternalIdAsync(
            _purchaseItemViewModel.StoreExternalId.Value);
        // On failure the three store values stay null, so HasStoreInfo stays false.
        if (storeResult.IsSuccess)
        {
            StoreAddressTitle = "Адрес магазина";
            StoreAddress = storeResult.Value.Address;
            StoreLocation = new Location(storeResult.Value.Latitude, storeResult.Value.Longitude);
        }

        // Reached whether or not each request succeeded. Only a lost connection ends in Error.
        State = VisualState.Default;
    }

    public override async Task OnResumed()
    {
        await base.OnResumed();

        // Logged on every resume of an order screen, not just the first.
        if (_purchaseItemViewModel.OperationType == QualifiedLoyaltyOperationType.Order)
        {
            AppAnalytics.AppMetrica.OpenOrderDetails();
        }    
    }

    private bool IsPurchase()
    {
        var source = _purchaseItemViewModel.LoyaltyProgramPurchase.Source;
        // This is an exact, case-sensitive match against five codes. A null or any other source
        // gives false.
        return source is "L" or "C" or "S" or "P" or "G";
    }

    public void HandleLink(string url)
    {
        _urlNavigationHandler.HandleUrl(url);
    }

    public void ProductSelected(LoyaltyProductViewModel product)
    {
        // Leading zeros are stripped from the product code, so "000123" becomes "123" and an
        // all-zero code becomes an empty string. OfflinePurchase is set only for in-store
        // purchases.
        NavigateToProductDetailsCommand.Trigger(
            new ProductDetailsViewModel.Parameter(
                null,
                product.Code.TrimStart('0'))
            {
                OfflinePurchase = _purchaseItemViewModel.OperationType == QualifiedLoyaltyOperationType.Purchase
            });
    }


    /// <summary>
    /// The alias names share the values of the first three, so Full equals Default, Loading equals
    /// InProgress and NetworkError equals Error.
    /// </summary>
    public enum VisualState
    {
        Default,
        InProgress,
        Error,
        Full = Default,
        Loading = InProgress,
        NetworkError = Error
    }

    /// <summary>
    /// Navigation argument for this screen. It carries the feed item to show and the connectivity
    /// flag read once in Start.
    /// </summary>
    public class Parameter
    {
        public Parameter(PurchaseItemViewModel purchaseItemViewModel, bool isConnectionLost)
        {
            PurchaseItemViewModel = purchaseItemViewModel;
            IsConnectionLost = isConnectionLost;
        }

        public PurchaseItemViewModel PurchaseItemViewModel { get; }
        public bool IsConnectionLost { get; }
    }
}
