/*
 * Builds a Store model from a shop DTO and fills every gap with a fallback. Missing address or
 * hours get placeholder text, missing express and cost values get zero, missing weight limits get
 * int.MaxValue, and an unparsable express window gets the current UTC time for both bounds.
 * Receiving and payment capabilities come from membership tests on the DTO's method lists.
 * Replacements are built from the DTO list, and an exception reported by that builder is logged
 * rather than thrown, so the store is still returned.
 */
using System;
using System.Linq;
using Lanmerio.Common.Ecom.Address.Models;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.Replacements;
using Lanmerio.Common.Logs;
using PaymentMethod = Lanmerio.Common.Profile.Orders.Enums.PaymentMethod;

namespace Lanmerio.Common.Ecom.Address
{
    public static class ShopDtoMapper
    {
        public static Models.Store ToStoreModel(ShopDto dto, City city, ILogService logService)
        {
            var openTime    = dto.TimeWork.Workdays.Open;
            var closeTime   = dto.TimeWork.Workdays.Close;
            // The hours text is built only when both open and close are present. Otherwise it
            // shows the same fallback string used for a missing address.
            var workingHour = openTime is not null && closeTime is not null
                                ? $"c {openTime} до {closeTime}"
                                : "Нет данных по адресу магазина";

            DateTime? start = null;
            DateTime? end   = null;
            // Both strings must be non-blank and both must parse, or start and end both stay null.
            // A valid start with a blank end therefore still counts as no window.
            // DateTime.TryParse here reads the text using the current culture.
            if (!string.IsNullOrWhiteSpace(dto.ExpressEndsAt) &&
                !string.IsNullOrWhiteSpace(dto.ExpressStartsAt) &&
                DateTime.TryParse(dto.ExpressEndsAt, out var endsAtDate) &&
                DateTime.TryParse(dto.ExpressStartsAt, out var startsAtDate))
            {
                end   = endsAtDate;
                start = startsAtDate;
            }

            // Nullable flags compared with == true count null as false, and a null replacements
            // list becomes an empty sequence. The distance gets one decimal place and a kilometre
            // suffix, or is null when absent; for example, 1.26 becomes 1.3 with the suffix when
            // the culture uses a dot separator.
            var store = new Models.Store(
                id: dto.MerchantId,
                name: dto.Name,
                address: dto.AddressString ?? "Нет данных по адресу магазина",
                workingHours: workingHour,
                city: city,
                hasExpressDelivery: dto.ReceiveMethods.Contains(ReceiveMethod.ExpressDelivery),
                hasExpressDeliveryStartAndEnd: start is not null && end is not null,
                hasDelivery: dto.ReceiveMethods.Contains(ReceiveMethod.Delivery),
                hasStorePickUp: dto.ReceiveMethods.Contains(ReceiveMethod.Pickup),
                hasCarPickup: dto.ReceiveMethods.Contains(ReceiveMethod.CarPickup),
                hasStoreOnlinePayment: dto.PaymentMethods.Contains(PaymentMethod.Online),
                hasStoreOfflinePayment: dto.PaymentMethods.Contains(PaymentMethod.Offline),
                hasStorePickupPoint: dto.CollectOrder == true,
                hasDeliveryToDoor: dto.DeliveryToDoor == true,
                expressWeightMax: dto.ExpressDelivery?.WeightMax ?? 0,
                expressDeliveryStandardWeight:  dto.ExpressDelivery?.StandardWeight ?? 0,
                expressCostFree: dto.ExpressDelivery?.CostFree ?? 0,
                expressCostMin: dto.ExpressDelivery?.CostMin ?? 0,
                expressStartAt: start ?? DateTime.UtcNow,
                expressEndsAt: end ?? DateTime.UtcNow,
                expressDeliveryTime: dto.ExpressDelivery?.DeliveryTime ?? 0,
                deliveryStartTime: dto.DeliveryStartsAt ?? "",
                isDefaultInCity: dto.Default,
                minCostForDelivery: dto.Delivery?.CostMin ?? 0,
                minCostForFreeDelivery: dto.Delivery?.CostFree ?? 0,
                minCostForPickup: dto.Pickup?.CostMin ?? 0,
                minCostForCarPickup: dto.CarPickup?.CostMin ?? 0,
                minCostAdultForPickup: dto.Pickup?.CostMinAdult ?? 0,
                minCostAdultForCarPickup: dto.CarPickup?.CostMinAdult ?? 0,
                maxDeliveryWeightKg: dto.Delivery?.WeightMax ?? int.MaxValue,
                maxPickupWeightKg: dto.Pickup?.WeightMax ?? int.MaxValue,
                maxCarPickupWeightKg: dto.CarPickup?.WeightMax ?? int.MaxValue,
                replacements: ReplacementsCollection.CreateInstance(dto.Replacements ?? Enumerable.Empty<ReplacementDto>(), out var ex),
                distanceFromUserLocation: !dto.DistanceFromUserLocation.HasValue ? null : $"{dto.DistanceFromUserLocation.Value:F1} км",
                deliveryStandardWeight:  dto.Delivery?.StandardWeight ?? 0
                );
            // ex is the out value from ReplacementsCollection.CreateInstance. When it is non-null
            // it is only logged as an API-request error under the StoreService tag, and the store
            // built above is returned either way.
            if (ex is not null)
            {
                logService.LogError("StoreService", ex.ToString(), LogType.ApiRequest, SystemType.MobileApp);
            }

            return store;
        }
    }
}
