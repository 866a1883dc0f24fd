/*
 * Shows a cashback-limit warning snackbar at most once per product until the app is paused. Warned
 * GimaIds are kept in one cached CashbackLimitNotifiedModel. Every public action enqueues its work
 * on one shared TaskQueue and uses SafeFireAndForget, so callers get nothing back and exceptions
 * do not reach them. Pausing deletes the cached list, so products can be warned about again
 * afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Cache;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.ProducModels;

namespace Lanmerio.Common.Ecom.Cart
{
    public partial class CashbackLimitNotifier : IApplicationStateObserver
    {
        /// <summary>
        /// One key holds the whole warned list. Every read, save and removal in this class goes
        /// through it.
        /// </summary>
        private const string CASHBACK_LIMIT_CACHE_KEY = "CASHBACK_LIMIT_KEY";
        private readonly IInfoMessageService _infoMessageService;
        private readonly ICache _cache;
        private readonly TaskQueue _notificationQueue;

        public CashbackLimitNotifier(IInfoMessageService infoMessageService, ICache cache)
        {
            _infoMessageService = infoMessageService;
            _cache = cache;
            _notificationQueue = new();
        }

        public void Start()
        {
        }

        public void OnResumed()
        {
        }

        public void OnPaused()
        {
            // Removing the key on pause resets the warned list, so a product over its limit is
            // warned about again after the app returns.
            _notificationQueue.Enqueue(async () =>
            {
                await _cache.Remove(CASHBACK_LIMIT_CACHE_KEY);
            })
            .SafeFireAndForget();
        }

        public void CheckLimitAndNotify(ProductOffer product)
        {
            EnqueueNotification(product);
        }

        public void RemoveProductNotificationFromCache(ProductOffer product)
        {
            // Dropping the GimaId lets the warning show again for that product. For example, a
            // caller could invoke this after the product leaves the cart.
            _notificationQueue.Enqueue(async () =>
            {
                await RemoveFromCache(product.GimaId);
            })
            .SafeFireAndForget();
        }

        private void EnqueueNotification(ProductOffer product)
        {
            _notificationQueue.Enqueue(async () =>
            {
                await HandleNotification(product);
            })
            .SafeFireAndForget();
        }

        /// <summary>
        /// The quantity in the cart is compared in the limit's own unit: kilograms for weighed
        /// goods, pieces otherwise. Products without a limit are not checked.
        /// </summary>
        private Task HandleNotification(ProductOffer product)
        {
            if (product.Cashback == null || product.Cashback.LimitType == LimitType.None)
            {
                return Task.CompletedTask;
            }

            // The quantity is compared as it is, with no unit conversion.
            return CompareCashbackLimitThenShowSnack(product, product.Qty);
        }

        private async Task CompareCashbackLimitThenShowSnack(ProductOffer product, double valueToCompare)
        {
            if (product.Cashback == null || await WasNotifiedProductInSession(product.GimaId)) return;

            // The check is strict: with a limit of 5, a quantity of 5 shows nothing and 5.5 shows
            // the warning.
            if (product.Cashback.Limit < valueToCompare)
            {
                await SaveAndShowSnack(product);
            }
        }

        private async Task SaveAndShowSnack(ProductOffer product)
        {
            // The id is saved before the snackbar is shown, so a later check finds it and does not
            // warn again.
            await SaveInCache(product.GimaId);
            ShowSnackbar(product);
        }


        private async Task SaveInCache(string gimaId)
        {
            // This is a read-modify-write of the cached list. A missing entry starts a new list
            // holding just this id.
            var model = await _cache.TryGet<CashbackLimitNotifiedModel>(CASHBACK_LIMIT_CACHE_KEY);

            if (model == null)
            {
                model = new CashbackLimitNotifiedModel(new List<string> { gimaId });
            }
            else
            {
                model.LimitNotifiedGimaIds.Add(gimaId);
            }

            await _cache.Save(CASHBACK_LIMIT_CACHE_KEY, model);
        }

        private async Task RemoveFromCache(string gimaId)
        {
            var model = await _cache.TryGet<CashbackLimitNotifiedModel>(CASHBACK_LIMIT_CACHE_KEY);

            if (model == null) return;

            // List.Remove drops only the first matching id, and an id that is absent leaves the
            // list unchanged.
            model.LimitNotifiedGimaIds.Remove(gimaId);

            await _cache.Save(CASHBACK_LIMIT_CACHE_KEY, model);
        }

        private void ShowSnackbar(ProductOffer product)
        {
            // The message states the limit and picks a unit word from LimitType: Kg gets one word
            // and every other type gets the other. It stays visible for 5 seconds.
            _infoMessageService.ShowSnackbar($"Кешбэк на выбранный товар будет начислен только на первые {product.Cashback!.Limit} {(product.Cashback.LimitType == LimitType.Kg ? "кг" : "штук")}.", SnackbarImage.Warning, seconds: 5);
        }

        private async Task<bool> WasNotifiedProductInSession(string gimaId)
        {
            // Comparing with true turns a missing cache entry into false, so nothing cached means
            // not yet notified.
            return (await _cache.TryGet<CashbackLimitNotifiedModel>(CASHBACK_LIMIT_CACHE_KEY))?.LimitNotifiedGimaIds.Any(x => x == gimaId) == true;
        }
    }
}
