/*
 * Keeps the shopping cart as three in-memory observable lists (available items, unavailable items,
 * discounts) and mirrors them to local storage, and also to a remote cart service while the cart
 * is Online. The Online/Offline state sits in a BehaviorSubject that starts from a saved setting
 * and writes every later change back to it. Login and logout drive the state: logging in posts the
 * stored guest basket to the server, switches to Online and reloads from the server, while logging
 * out switches to Offline and wipes the stored and in-memory items. Add, quantity and remove calls
 * change the in-memory list first, then storage, then the server, and undo the in-memory change if
 * the server call fails. Update replaces the lists as a whole, either from the server or from a
 * server recalculation of the stored basket, under a one-slot semaphore.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Cache;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.Cart.Errors;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Managers.Dialogs;
using Lanmerio.Common.PersonalCabinet;
using CSharpFunctionalExtensions;
using Microsoft.Maui.Devices;
using Unit = System.Reactive.Unit;

namespace Lanmerio.Common.Ecom.Cart
{
    /// <summary>
    /// The lists are exposed only through read-only wrappers, so every change goes through the
    /// methods here, which also keep storage and the server in step with memory.
    /// </summary>
    public class Cart
    {
        /// <summary>
        /// One stored list serves both states: it is the whole guest basket while Offline and a
        /// local copy of the server cart while Online; ClearCache and SetOfflineState delete it.
        /// </summary>
        private const string ITEMS_PERSISTENCE_KEY = "ITEMS_PERSISTENCE_KEY_0";
        /// <summary>
        /// Tolerance for double quantities: a new quantity below it counts as zero, and a remainder
        /// or leftover stock below it counts as none.
        /// </summary>
        private const double NormalizationAccuracy = 1e-05;
        private readonly IPersistence _persistence;
        private readonly RemoteCartService _remoteCartService;
        private readonly IEcomSettings _settings;
        private readonly IEcomContext _ecomContext;
        private readonly ICurrentStoreSelectDialog _currentStoreSelectDialog;
        private readonly IInfoMessageService _infoMessageService;
        private readonly CashbackLimitNotifier _cashbackLimitNotifier;
        /// <summary>
        /// Raised after an add and after every quantity change, including a rollback; ItemsChanged
        /// listens to it because a quantity change alters no collection membership.
        /// </summary>
        public event Action<ProductOffer> ItemCountChanged;

        /// <summary>
        /// Raised only by an Online Update, once per received item, after the update semaphore has
        /// been released.
        /// </summary>
        public event Action<ProductOffer> ItemReceivedOnUpdate;

        /// <summary>
        /// Raised only after the server has accepted an add, a quantity change, a removal or a
        /// clear.
        /// </summary>
        public event EventHandler RemoteCartChanged;

        private readonly ObservableRangeCollection<ProductOffer> _items = new();

        private readonly ObservableRangeCollection<ProductOffer> _itemsUnavailable = new();

        private readonly ObservableRangeCollection<CartDiscount> _discounts = new();

        /// <summary>
        /// Triggered after every Online attempt to remove adult products, whether the server call
        /// succeeded or not, and after every Offline removal.
        /// </summary>
        public readonly UICommand OnAllAdultDelete = new();

        /// <summary>
        /// Held only by Update; the add, quantity and remove methods do not take it.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreCartUpdate = new(1);

        public Cart(
            RemoteCartService cartService,
            IPersistence persistence,
            IEcomSettings settings,
            IUserContext userContext,
            IEcomContext ecomContext,
            IInfoMessageService infoMessageService,
            ICurrentStoreSelectDialog curretnStoreSelectDialog,
            CashbackLimitNotifier cashbackLimitNotifier)
        {
            _remoteCartService = cartService;
            _persistence = persistence;
            _settings = settings;
            _infoMessageService = infoMessageService;
            _currentStoreSelectDialog = curretnStoreSelectDialog;
            _cashbackLimitNotifier = cashbackLimitNotifier;

            _ecomContext = ecomContext;

            State = new BehaviorSubject<CartState>(
                _settings.CartOnline ? CartState.Online : CartState.Offline);

            // Skip(1) drops the value the BehaviorSubject replays on subscription, so only real
            // state changes are written back to the setting.
            State
                .Skip(1)
                .Subscribe((state) =>
                {
                    switch (state)
                    {
                        case CartState.Offline:
                            _settings.CartOnline = false;
                            break;
                        case CartState.Online:
                            _settings.CartOnline = true;
                            break;
                    }
                });

            Items = _items.AsReadOnly();
            ItemsUnavailable = _itemsUnavailable.AsReadOnly();
            Discounts = _discounts.AsReadOnly();
            // Emits the whole Items list whenever the list itself changes or any item's quantity
            // changes.
            ItemsChanged = Observable.Merge(
                Items.CollectionChangedAsObservable().Select((_) => { return Items; }),
                Observable
                    .FromEvent<Action<ProductOffer>, ProductOffer>(
                        (h) => ItemCountChanged += h,
                        (h) => ItemCountChanged -= h)
                    .Select((_) => { return Items; }));
            // Also emits when the unavailable list changes, and the StartWith gives every
            // subscriber the unavailable list at once; ItemsChanged has no start value, so that is
            // the first value a subscriber receives.
            CartChanged = Observable.Merge(
                ItemsChanged,
                ItemsUnavailable.CollectionChangedAsObservable().Select((_) => { return ItemsUnavailable; })
                    .StartWith(ItemsUnavailable));

            // Reconciles the saved state with the login status at startup; the constructor does
            // not wait for the switch to finish.
            if (State.Value == CartState.Offline && userContext.Authorized)
            {
                SetOnlineState()
                    .SafeFireAndForget();
            }

            if (State.Value == CartState.Online && !userContext.Authorized)
            {
                SetOfflineState()
                    .SafeFireAndForget();
            }


            // From here on, logging in and out switches the state, which also rewrites the saved
            // setting.
            userContext.AfterLoggedIn += SetOnlineState;
            userContext.BeforeLoggedOut += async () =>
            {
            };
            userContext.AfterLoggedOut += SetOfflineState;
        }

        /// <summary>
        /// Checks only available items; adult entries in ItemsUnavailable do not count.
        /// </summary>
        public bool HasAdultProducts => Items.Any(item => item.IsAdult);


        public IObservable<IReadOnlyList<ProductOffer>> CartChanged { get; }

        public IObservable<IReadOnlyList<ProductOffer>> ItemsChanged { get; }

        public ReadOnlyObservableCollection<ProductOffer> Items { get; }

        public ReadOnlyObservableCollection<ProductOffer> ItemsUnavailable { get; }

        public ReadOnlyObservableCollection<CartDiscount> Discounts { get; }

        /// <summary>
        /// Set only by Update, from the server's value, rounded to an int by Convert.ToInt32.
        /// </summary>
        public int DeliveryTotalPrice { get; private set; }

        public BehaviorSubject<CartState> State { get; }

        /// <summary>
        /// Counts pieces for Unit items and one per entry for others.
        /// </summary>
        public int TotalItemsQty => GetTotalItemsQty();

        /// <summary>
        /// For a product with modifications, the entries in the cart are the product's variants
        /// sharing one Id, so their quantities are summed and checked against the passed product's
        /// LastKnownStock. Example: stock 5, variants at 3 and 2 give a sum of 5, so the result is
        /// false. Products without modifications always pass.
        /// </summary>
        private bool CanAddWithModificationOrWithout(ProductOffer product)
        {
            bool result = true;
            if (product.ContainsModifications)
            {
                var existingItems = _items.Where(c => c.Id == product.Id);
                if (product.ContainsModifications)
                {
                    double sumQty = existingItems.Sum((c => c.Qty));
                    if (sumQty >= product.LastKnownStock)
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Sums price times quantity over available items only; unavailable items, discounts and
        /// delivery are not included.
        /// </summary>
        public double Total => _items.Sum(x => x.Price * x.Qty);

        public Guid CartId { get; private set; }

        /// <summary>
        /// Всегда обращаться к этому методу при добавлении товара в корзину!!!
        /// </summary>
        public async Task<bool> AddItem(ProductOffer product)
        {
            // An entry that is already in the cart grows by the product's BasketStep, so adding
            // the same offer twice never creates a second entry, and the offer's own Qty is
            // ignored.
            var existingItem = GetFirst(product);

            if (existingItem != null)
            {
                var result = await IncrementItemQty(existingItem, product.BasketStep);
                return result.IsSuccess;
            }
            // A new variant is first checked against stock shared with its sibling variants; if
            // another variant is already in the cart, the new entry starts at one BasketStep
            // whatever Qty the offer carries.
            if (!product.SelectedModifications.Any()) { }
            else
            {
                if (!CanAddWithModificationOrWithout(product))
                {
                    return false;
                }

                if (_items.Any(c => c.Id == product.Id))
                {
                    product.Qty = product.BasketStep;
                }
            }

            var state = State.Value;
            switch (state)
            {
                case CartState.Offline:
                    {
                        // With a non-empty stored basket the product is appended to the stored
                        // list itself; with an empty one the whole in-memory list, already holding
                        // the new product, is saved instead, so that list becomes the stored
                        // basket.
                        var persistedItems = await LoadFromPersistence().ConfigureAwait(false);
                        if (persistedItems.Count > 0)
                        {
                            persistedItems.Add(product);
                            await SaveToPersistence(persistedItems).ConfigureAwait(false);
                        }

                        _items.Add(product);

                        if (persistedItems.Count == 0)
                        {
                            await SaveToPersistence().ConfigureAwait(false);
                        }

                        ItemCountChanged?.Invoke(product);
                        break;
                    }
                case CartState.Online:
                    {
                        // The entry is shown and saved locally before the server answers; on
                        // failure only the in-memory entry is taken out, and the snackbar shows
                        // the server's CartNotChanged message when the error is of that type, else
                        // a general text.
                        _items.Add(product);

                        await SaveToPersistence().ConfigureAwait(false);

                        var addResult = await _remoteCartService.AddItem(product).ConfigureAwait(false);

                        if (addResult.IsFailure)
                        {
                            _items.Remove(product);
                            var resultFalure = (addResult.Error as CartNotChanged)?.Message;
                            _infoMessageService.ShowSnackbar(resultFalure ?? "Не удалось добавить товар");
                            return false;
                        }


                        ItemCountChanged?.Invoke(product);
                        RemoteCartChanged?.Invoke(this, EventArgs.Empty);
                        break;
                    }
            }

            // Reached only on success, so failed adds are not reported.
            Analytics.AppAnalytics.Ecom.AddToCart(product);

            return true;
        }

        /// <summary>
        /// Всегда обращаться к этому методу при добавлении комментария товара!!!
        /// </summary>
        public async Task<bool> AddCommentToItem(ProductOffer productOffer, string comment)
        {
            // Goes to the remote service whatever the state, and the in-memory comment changes
            // only after the server accepts it.
            var existingItem = GetFirst(productOffer);

            var response = await _remoteCartService.AddCommentToItem(productOffer, comment);
            if (response.IsFailure)
            {
                _infoMessageService.ShowSnackbar("Не удалось обновить комментарий");
                return false;
            }

            _infoMessageService.ShowSnackbar("Комментарий обновлён", SnackbarImage.Success);
            existingItem.Comment = comment;
            return true;
        }

        /// <summary>
        /// Example: Qty 1.5 with step 0.5 asks ChangeItemQty for 2.0, which still has to pass the
        /// stock checks.
        /// </summary>
        public async Task<Result<ProductOffer, DomainError>> IncrementItemQty(ProductOffer product, double basketStep)
        {
            var newQty = product.Qty + basketStep;
            return await ChangeItemQty(product, newQty, basketStep);
        }

        public async Task<Result<ProductOffer, DomainError>> DecrementItemQty(ProductOffer product, double basketStep)
        {
            // At or below one BasketStep the quantity goes straight to 0 rather than being
            // reduced; the entry then stays in Items at 0, and only RemoveItem takes it out.
            if (product.Qty <= product.BasketStep)
            {
                return await ChangeItemQty(product, 0, basketStep);
            }

            var newQty = product.Qty - basketStep;
            return await ChangeItemQty(product, newQty, basketStep);
        }

        public async Task<Result<ProductOffer, DomainError>> ChangeItemQty(ProductOffer product, double newQty, double basketStep)
        {
            // Stock and quantity checks use the cart's own entry, which may be a different
            // instance from the passed product.
            var productInCart = GetFirst(product);

            if (productInCart == null)
            {
                return Result.Failure<ProductOffer, DomainError>(new UnknownError());
            }

            // Example: 0.3 minus three steps of 0.1 leaves about 5.5e-17 in double arithmetic,
            // which is snapped to 0 here.
            if (newQty < NormalizationAccuracy)
            {
                newQty = 0;
            }

            // Converting a double to decimal keeps at most 15 significant digits, so 0.1 + 0.2
            // (0.30000000000000004 as a double) becomes 0.3 and equals a stock of 0.3 instead of
            // exceeding it.
            decimal newQtyValue = (decimal)newQty;
            decimal lastKnownStockValue = (decimal)productInCart.LastKnownStock;
            decimal qtyValue = (decimal)productInCart.Qty;

            // Above stock, the method vibrates and fails before anything is changed.
            if (newQtyValue > lastKnownStockValue)
            {
                Vibration.Vibrate(50);
                return Result.Failure<ProductOffer, DomainError>(new UnknownError());
            }

            // Only increases are checked against the stock shared by sibling variants; a decrease
            // is always allowed.
            if (newQtyValue > qtyValue)
            {
                if (!CanAddWithModificationOrWithout(product))
                {
                    return Result.Failure<ProductOffer, DomainError>(new UnknownError());
                }
            }

            // Kept both for the Online rollback and for the analytics call.
            var oldQty = productInCart.Qty;

            // Memory and observers are updated before storage and the server, so the screen
            // changes at once.
            productInCart.Qty = newQty;
            ItemCountChanged?.Invoke(productInCart);

            _cashbackLimitNotifier.CheckLimitAndNotify(productInCart);

            Analytics.AppAnalytics.Ecom.ChangeQuantity(product, oldQty, product.Qty);

            // Reaching stock exactly is allowed but vibrates as a signal that the limit is hit.
            if (newQtyValue >= lastKnownStockValue)
            {
                Vibration.Vibrate(50);
            }

            var state = State.Value;
            switch (state)
            {
                case CartState.Offline:
                    {
                        var persistedItems = await LoadFromPersistence().ConfigureAwait(false);
                        if (persistedItems.Count > 0)
                        {
                            // Stored items are matched as GetFirst matches the in-memory ones, so
                            // each modification of one product keeps its own stored entry.
                            var firstItem = GetFirst(persistedItems, product);
                            if (firstItem != null)
                            {
                                firstItem.Qty = productInCart.Qty;
                                await SaveToPersistence(persistedItems).ConfigureAwait(false);
                            }
                        }
                    }
                    break;
                case CartState.Online:
                    {
                        // Online, the new quantity is saved locally before the server call; on
                        // failure the old quantity is restored, observers are told again and the
                        // list is saved once more so storage matches memory.
                        await SaveToPersistence().ConfigureAwait(false);

                        var remoteChangeQtyResult = await _remoteCartService
                            .ChangeItemQty(product, newQty, basketStep)
                            .ConfigureAwait(false);

                        if (remoteChangeQtyResult.IsFailure)
                        {
                            productInCart.Qty = oldQty;
                            ItemCountChanged?.Invoke(productInCart);

                            var resultFalure = (remoteChangeQtyResult.Error as CartNotChanged)?.Message;
                            _infoMessageService.ShowSnackbar(resultFalure ?? "Не удалось изменить количество товара");

                            await SaveToPersistence().ConfigureAwait(false);

                            return Result.Failure<ProductOffer, DomainError>(remoteChangeQtyResult.Error);
                        }

                        RemoteCartChanged?.Invoke(this, EventArgs.Empty);
                    }
                    break;
            }

            // Returns the passed product, not the cart's own entry.
            return Result.Success<ProductOffer, DomainError>(product);
        }

        public async Task<Result<ProductOffer, DomainError>> RemoveItem(ProductOffer product)
        {
            // The entry leaves memory and the stored list is rewritten from memory before the
            // Offline or Online removal step runs.
            var productInCart = GetFirst(product);

            _items.Remove(productInCart);
            _cashbackLimitNotifier.RemoveProductNotificationFromCache(product);

            await SaveToPersistence().ConfigureAwait(false);

            return await RemoveRemoteItem(product, _items);
        }

        public async Task<Result<ProductOffer, DomainError>> RemoveUnavailableItem(ProductOffer product)
        {
            // Nothing is saved before the remote step, because the stored list holds only the
            // available items.
            var productInCart = GetUnavailableFirst(product);

            _itemsUnavailable.Remove(productInCart);
            _cashbackLimitNotifier.RemoveProductNotificationFromCache(product);

            return await RemoveRemoteItem(product, _itemsUnavailable);
        }

        /// <summary>
        /// Example: 1.3 % 0.5 leaves 0.3, so it needs normalizing; 1.5 % 0.5 leaves 0, so it does
        /// not.
        /// </summary>
        private bool ShouldNormalizeQuantity(double qty, double basketStep)
        {
            if (qty % basketStep > NormalizationAccuracy)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Floors to a whole number of steps: 1.3 with step 0.5 gives Floor(2.6) * 0.5 = 1.0.
        /// </summary>
        private double NormalizeQuantity(double qty, double basketStep)
        {
            if (!ShouldNormalizeQuantity(qty, basketStep))
            {
                return qty;
            }
            return Math.Floor(qty / basketStep) * basketStep;
        }

        /// <summary>
        /// Does the storage or server half of a removal after the caller has already taken the item
        /// out of the in-memory list removedFrom.
        /// </summary>
        private async Task<Result<ProductOffer, DomainError>> RemoveRemoteItem(ProductOffer product, ObservableRangeCollection<ProductOffer> removedFrom)
        {
            var state = State.Value;
            switch (state)
            {
                case CartState.Offline:
                    {
                        // When the stored list is empty, the in-memory list is saved in its place.
                        var items = await LoadFromPersistence().ConfigureAwait(false);
                        if (items.Count > 0)
                        {
                            // Stored items are matched as in ChangeItemQty, so removing one
                            // modification leaves the others stored.
                            var firstItem = GetFirst(items, product);
                            if (firstItem != null)
                            {
                                items.Remove(firstItem);
                                await SaveToPersistence(items).ConfigureAwait(false);
                            }
                        }
                        else
                        {
                            await SaveToPersistence().ConfigureAwait(false);
                        }
                    }
                    break;
                case CartState.Online:
                    {
                        // The stored list was already rewritten by RemoveItem, so Online only the
                        // server is asked here.
                        var remoteRemoveResult = await _remoteCartService.RemoveItem(product).ConfigureAwait(false);

                        if (remoteRemoveResult.IsFailure)
                        {
                            // The passed product is put back at the end of the list it was
                            // taken from, so its earlier position is not kept.
                            removedFrom.Add(product);

                            _infoMessageService.ShowSnackbar("Не удалось удалить товар");

                            await SaveToPersistence().ConfigureAwait(false);
                            return Result.Failure<ProductOffer, DomainError>(remoteRemoveResult.Error);
                        }

                        RemoteCartChanged?.Invoke(this, EventArgs.Empty);
                    }
                    break;
            }

            // Reached only on success; the Offline path always succeeds.
            Analytics.AppAnalytics.Ecom.RemoveFromCart(product);

            return Result.Success<ProductOffer, DomainError>(product);
        }

        public async Task<Result<CartModel, DomainError>> Update(bool forCheckout = false)
        {
            // Only one Update runs at a time; every return path below must release the semaphore,
            // or later calls wait forever. The awaits keep the caller's (main) thread, where the
            // cart screen reads the lists this replaces.
            await _semaphoreCartUpdate.WaitAsync();

            var state = State.Value;
            switch (state)
            {
                case CartState.Offline:
                    {
                        // Offline, a non-empty stored basket is sent to the server for the active
                        // store to be recalculated without a login; the result replaces both lists
                        // and the delivery price but is not saved back, and discounts are not
                        // touched.
                        var persistedItems = await LoadFromPersistence();

                        if (persistedItems.Count > 0)
                        {
                            var updatedItems = await _remoteCartService
                                .PrepareForCheckoutNotAuth(_ecomContext.ActiveStore.Id, persistedItems.ToList());

                            if (updatedItems.IsSuccess)
                            {
                                _items.ReplaceRange(updatedItems.Value.Items);
                                _itemsUnavailable.ReplaceRange(updatedItems.Value.ItemsUnavailable);
                                _semaphoreCartUpdate.Release();

                                DeliveryTotalPrice = Convert.ToInt32(updatedItems.Value.DeliveryTotalPrice);

                                return Result.Success<CartModel, DomainError>(updatedItems.Value);
                            }

                            // If the recalculation fails, the stored basket fills Items only when
                            // memory is empty, so entries already in memory are kept.
                            if (Items.Count == 0)
                            {
                                _items.ReplaceRange(persistedItems);
                            }
                        }

                        break;
                    }

                case CartState.Online:

                    // forCheckout picks the checkout preparation call instead of the plain list
                    // fetch.
                    var remoteItemsResult = forCheckout
                        ? await _remoteCartService.PrepareForCheckout()
                        : await _remoteCartService.Items(); ;

                    if (remoteItemsResult.IsFailure)
                    {
                        _semaphoreCartUpdate.Release();
                        return Result.Failure<CartModel, DomainError>(remoteItemsResult.Error);
                    }

                    // The server's lists replace memory wholesale, and the new item list is saved
                    // so the stored copy follows the server.
                    _items.ReplaceRange(remoteItemsResult.Value.Items);
                    _itemsUnavailable.ReplaceRange(remoteItemsResult.Value.ItemsUnavailable);
                    _discounts.ReplaceRange(remoteItemsResult.Value.Discounts);

                    DeliveryTotalPrice = Convert.ToInt32(remoteItemsResult.Value.DeliveryTotalPrice);

                    await SaveToPersistence().ConfigureAwait(false);
                    _semaphoreCartUpdate.Release();

                    // The semaphore is already free here, so a handler that calls Update again
                    // does not wait on this call.
                    foreach (var item in remoteItemsResult.Value.Items)
                    {
                        ItemReceivedOnUpdate?.Invoke(item);
                    }

                    return Result.Success<CartModel, DomainError>(remoteItemsResult.Value);
            }

            // Reached only on the Offline path, since both Online branches return earlier.
            SyncCartBasketSteps();
            _semaphoreCartUpdate.Release();
            // Builds the result from the current in-memory lists; the further numeric fields are
            // zeros and the flag is false.
            return Result.Success<CartModel, DomainError>(new CartModel(Items.ToList(), ItemsUnavailable.ToList(), Discounts.ToList(), DeliveryTotalPrice, 0,0 , 0,0,0, false));
        }

        public async Task<Result<Unit, DomainError>> Clear()
        {
            // Online, memory and storage are cleared only if the server cleared the cart; Offline
            // they are always cleared. Discounts are left as they are.
            if (State.Value == CartState.Online)
            {
                var clearResult = await _remoteCartService.ClearCart();

                if (clearResult.IsSuccess)
                {
                    _items.Clear();
                    _itemsUnavailable.Clear();
                    await ClearCache();
                    RemoteCartChanged?.Invoke(this, EventArgs.Empty);
                }

                return clearResult;
            }
            else if (State.Value == CartState.Offline)
            {
                _items.Clear();
                _itemsUnavailable.Clear();
                await ClearCache();

                return Result.Success<Unit, DomainError>(new Unit());
            }

            return Result.Success<Unit, DomainError>(new Unit());
        }


        public async Task<Result<Unit, DomainError>> ClearAllAdultProducts()
        {
            IEnumerable<ProductOffer> unAdultProducts = _items.Where(c => c.IsAdult == false);
            IEnumerable<ProductOffer> unAdultUnavailableProducts = _itemsUnavailable.Where(c => c.IsAdult == false);

            // Online, the server removes the adult products first, and the lists and storage are
            // filtered only if that call succeeded.
            if (State.Value == CartState.Online)
            {
                var clearResult = await _remoteCartService.ClearAdultProductFromCart();

                if (clearResult.IsSuccess)
                {
                    _items.ReplaceRange(unAdultProducts);
                    _itemsUnavailable.ReplaceRange(unAdultUnavailableProducts);

                    await SaveToPersistence();

                    RemoteCartChanged?.Invoke(this, EventArgs.Empty);
                }

                OnAllAdultDelete.Trigger();

                return clearResult;
            }
            else if (State.Value == CartState.Offline)
            {
                _items.ReplaceRange(unAdultProducts);
                _itemsUnavailable.ReplaceRange(unAdultUnavailableProducts);

                await SaveToPersistence();

                OnAllAdultDelete.Trigger();

                return Result.Success<Unit, DomainError>(new Unit());
            }

            return Result.Success<Unit, DomainError>(new Unit());
        }

        /// <summary>
        /// Empties memory and storage only; the server cart and the state are left unchanged.
        /// </summary>
        public async Task ClearCache()
        {
            _items.Clear();
            _itemsUnavailable.Clear();
            await _persistence.Remove(ITEMS_PERSISTENCE_KEY);
        }

        /// <summary>
        /// Anything not yet in the cart can be added. Otherwise the quantity in the cart, summed
        /// over all variants when the first entry has modifications, is taken from that entry's
        /// stock. Example: stock 3 with variants at 1 and 1.5 leaves 0.5, so the result is true; a
        /// stock of 0 always gives false.
        /// </summary>
        public bool CanBeAdded(long? itemId)
        {
            var first = _items.FirstOrDefault((x) => x.Id == itemId);

            if (first == null)
            {
                return true;
            }

            var lastKnownStock = first.LastKnownStock;

            var inCartCount = 0m;

            if (first.ContainsModifications)
            {
                // ToArray takes a snapshot before the items are summed.
                foreach (var item in _items.ToArray().Where(x => x.Id == itemId))
                {
                    inCartCount += (decimal)item.Qty;
                }
            }
            else
            {
                inCartCount = (decimal)first.Qty;
            }

            double leftCount = lastKnownStock - (double)inCartCount;

            return lastKnownStock > 0 && leftCount > NormalizationAccuracy;
        }

        public ProductOffer GetFirst(ProductOffer product)
        {
            return GetFirst(_items, product);
        }

        public ProductOffer GetUnavailableFirst(ProductOffer product)
        {
            return GetFirst(_itemsUnavailable, product);
        }

        public void GenerateNewCartId()
        {
            CartId = Guid.NewGuid();
        }

        /// <summary>
        /// With modifications, a candidate must share the Id, have modifications of its own, and
        /// for each of its codes hold the same Value.Key as the product's modification with that
        /// code; a code the product lacks gives null, which matches only a null key. Codes the
        /// product has and the candidate lacks are not compared, so candidate {color: red} matches
        /// product {color: red, size: M}. Without modifications, the first entry with the same Id
        /// is returned, whatever its modifications are.
        /// </summary>
        private static ProductOffer GetFirst(ICollection<ProductOffer> items, ProductOffer product)
        {
            if (product.SelectedModifications.IsNotNullOrEmpty())
            {
                var productOffers = items.Where((p) => p.Id == product.Id);
                foreach (var item in productOffers)
                {
                    if (!item.SelectedModifications.IsNotNullOrEmpty()) { continue; }
                    if (item.SelectedModifications.All((selectedModification) =>
                        {
                            return
                                selectedModification.Value?.Key == product.SelectedModifications.FirstOrDefault(
                                        (c) => c.Code == selectedModification.Code)
                                    ?.Value?.Key;
                        }))
                    {
                        return item;
                    }
                }

                return null;
            }

            return items.FirstOrDefault((p) => p.Id == product.Id);
        }


        private async Task SetOnlineState()
        {
            // The guest basket is posted to the server before the state flips to Online, so the
            // server already holds those items when Update pulls the server version; if the post
            // fails, the cart stays offline with the guest basket, and the next start posts it again.
            if ((await SyncWithRemote()).IsFailure)
            {
                return;
            }

            // Through the constructor's subscription this also saves CartOnline = true.
            State.OnNext(CartState.Online);
            await Update(); // Это надо обязательно. Очень костыльный момент, но без этого локальные и серверные кэши перезаписываются // убирать нельзя!
        }

        private async Task SetOfflineState()
        {
            // Switching the state first also saves CartOnline = false; discounts are kept while
            // both item lists are emptied.
            State.OnNext(CartState.Offline);
            await _persistence.Remove(ITEMS_PERSISTENCE_KEY).ConfigureAwait(false);
            _items.Clear();
            _itemsUnavailable.Clear();
        }

        /// <summary>
        /// Only non-Unit items with a quantity off the step grid are changed, and each is rounded
        /// up to the next step. Example: 1.3 with step 0.5 gives 1.0 + 0.5 = 1.5. The new
        /// quantities are neither saved nor announced through ItemCountChanged.
        /// </summary>
        private void SyncCartBasketSteps()
        {
            foreach (var item in _items)
            {
                if (item.UnitType != ProductUnitType.Unit)
                {
                    var shouldNormalize = ShouldNormalizeQuantity(item.Qty, item.BasketStep);

                    if (shouldNormalize)
                    {
                        var newQty = NormalizeQuantity(item.Qty, item.BasketStep) + item.BasketStep;
                        item.Qty = newQty;
                    }
                }
            }
        }

        private async Task<Result<Unit, DomainError>> SyncWithRemote()
        {
            // An empty stored basket counts as success without a server call; otherwise the result
            // of PostCart decides whether the state goes Online.
            var persistedItems = await LoadFromPersistence().ConfigureAwait(false);

            if (persistedItems.Count == 0)
            {
                return Result.Success<Unit, DomainError>(new Unit());
            }

            return await _remoteCartService.PostCart(persistedItems).ConfigureAwait(false);
        }

        private async Task<List<ProductOffer>> LoadFromPersistence()
        {
            var items = await _persistence
                .TryGet<List<ProductOffer>>(ITEMS_PERSISTENCE_KEY)
                .ConfigureAwait(false);

            // A missing stored list comes back as an empty list, which callers treat as nothing
            // stored.
            return items == null ? new List<ProductOffer>() : items;
        }

        private async Task SaveToPersistence()
        {
            // Saves a copy of the current available items, not the live collection.
            await _persistence.Save(ITEMS_PERSISTENCE_KEY, Items.ToList())
                .ConfigureAwait(false);
        }

        private async Task SaveToPersistence(IList<ProductOffer> products)
        {
            await _persistence.Save(ITEMS_PERSISTENCE_KEY, products)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Unit items add their quantity cut down to an int, and every other entry adds 1. Example:
        /// 3 pieces plus 1.5 kg gives 4.
        /// </summary>
        private int GetTotalItemsQty()
        {
            var sum = 0;
            foreach (var item in _items)
            {
                switch (item.UnitType)
                {
                    case ProductUnitType.Unit:
                        sum += (int)item.Qty;
                        break;
                    default:
                        ++sum;
                        break;
                }
            }

            return sum;
        }
    }
}
