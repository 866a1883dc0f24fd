/*
 * Drives a screen asking the customer to confirm they are at the pickup point for one or more
 * orders. A Parameter carries every order id plus store details taken from the first order, and
 * the constructor copies those details into display properties. OnYesButtonClicked updates the
 * orders through IOrdersService one by one, then signals OnAnswerYes or shows a snackbar and
 * signals OnAnswerError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile.Orders.Services;
using Newtonsoft.Json;

namespace Lanmerio.Common.Profile.Orders
{
    public class IssuingAreaViewModel : ScreenViewModel
    {
        public class Parameter
        {
            public int[] OrderIds { get; }
            public string StoreName { get; }
            public string StoreAddress { get; }
            public string? PickupPointDescription { get; }
            public string[]? PickupPointImages { get; }

            /// <summary>
            /// Newtonsoft.Json uses this constructor when deserializing and matches JSON names to
            /// its parameter names, so renaming a parameter changes the expected JSON.
            /// </summary>
            [JsonConstructor]
            public Parameter(int[] orderIds, string storeName, string storeAddress,
                string? pickupPointDescription, string[]? pickupPointImages)
            {
                OrderIds = orderIds;
                StoreName = storeName;
                StoreAddress = storeAddress;
                PickupPointDescription = pickupPointDescription;
                PickupPointImages = pickupPointImages;
            }

            public Parameter(List<OrderItemViewModel> orders)
            {
                // First throws InvalidOperationException on an empty list. Store name, address,
                // description and images all come from the first order, while the ids come from
                // every order.
                var firstOrder = orders.First();
                var storeName = firstOrder.StoreName;
                var storeAddress = firstOrder.StoreAddress;
                var pickupPointDescription = firstOrder.PickupPointDescription;
                var orderIds = orders.Select(x => x.OrderId).ToArray();
                var pickupPointImages = orders.First().PickupPointImageUrls;
                // An empty image list becomes a single empty string, so this constructor always
                // yields at least one entry in Images; the JSON constructor keeps whatever it
                // receives, including null.
                if (pickupPointImages.Count == 0)
                {
                    pickupPointImages = new List<string> { string.Empty };
                }

                OrderIds = orderIds;
                StoreName = storeName;
                StoreAddress = storeAddress;
                PickupPointDescription = pickupPointDescription;
                PickupPointImages = pickupPointImages.ToArray();
            }
        }

        private readonly Parameter _parameter;
        private readonly IOrdersService _ordersService;
        private readonly IInfoMessageService _infoMessageService;

        /// <summary>
        /// OnYesButtonClicked emits on these subjects, and the public observables expose them
        /// through Debounce(300) rather than directly.
        /// </summary>
        private readonly Subject<Unit> _onAnswerYes = new Subject<Unit>();
        private readonly Subject<Unit> _onAnswerError = new Subject<Unit>();

        public IssuingAreaViewModel(Parameter parameter,
            IOrdersService ordersService,
            IInfoMessageService infoMessageService)
        {
            _parameter = parameter;
            _ordersService = ordersService;
            _infoMessageService = infoMessageService;
            StoreName = _parameter.StoreName;
            StoreAddress = _parameter.StoreAddress;
            StoreDesc = _parameter.PickupPointDescription;
            Images = _parameter.PickupPointImages;
        }

        public string Title => "Вы в зоне выдачи?";

        public string StoreName { get; }
        public string StoreAddress { get; }
        public string? StoreDesc { get; }
        public string[]? Images { get; }

        public string YesButtonText => "Да, я уже на месте";

        public IObservable<Unit> OnAnswerYes => _onAnswerYes.Debounce(300);
        public IObservable<Unit> OnAnswerError => _onAnswerError.Debounce(300);
        public async Task OnYesButtonClicked()
        {
            var isAllSuccess = true;
            // Orders are updated in sequence and the loop stops at the first failure. Orders
            // updated before it stay updated, and later ones are not tried. An exception from
            // UpdateOrderAsync escapes without emitting on either subject.
            foreach (int orderId in _parameter.OrderIds)
            {
                var result = await _ordersService.UpdateOrderAsync(orderId, 1);
                if (result.IsFailure)
                {
                    isAllSuccess = false; break;
                }
            }

            if (isAllSuccess)
            {
                _onAnswerYes.OnNext(Unit.Default);
            }

            // Each call that completes fires exactly one of the two subjects, chosen by
            // isAllSuccess.
            if (!isAllSuccess)
            {
                _infoMessageService.ShowSnackbar(
                    "Не удалось потвердить для одного или нескольких заказов. Попробуйте еще раз.",
                    SnackbarImage.Error);
                _onAnswerError.OnNext(Unit.Default);
            }
        }

        public string CancelButtonText => "Отмена";
    }
}
