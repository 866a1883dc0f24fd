/*
 * Holds one store as the app uses it: identity, address, which receiving and payment methods it
 * offers, the express delivery window, weight limits, minimum order costs and replacements. The
 * constructor takes flat values and groups the cost thresholds into the nested MinCostsData;
 * ShopDtoMapper supplies all of them from a ShopDto. Identity is the numeric Id alone, and Copy
 * overwrites an existing instance member by member so that everyone holding that reference sees
 * another store's data. GetStandardWeightForDeliveryType and MinCostsData.GetMinCost both choose
 * their value by ReceivingMethod.
 */
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.Replacements;

namespace Lanmerio.Common.Ecom.Address.Models
{
    public class Store
    {
        /// <summary>
        /// The capability booleans and the distance text arrive already worked out. The constructor
        /// only stores them and builds MinCosts from the cost arguments.
        /// </summary>
        public Store(int id,
                    string name,
                    string address,
                    string workingHours,
                    City city,
                    bool hasExpressDelivery,
                    bool hasExpressDeliveryStartAndEnd,
                    bool hasDelivery,
                    bool hasStorePickUp,
                    bool hasCarPickup,
                    bool hasStoreOnlinePayment,
                    bool hasStoreOfflinePayment,
                    bool hasStorePickupPoint,
                    bool hasDeliveryToDoor,
                    int expressWeightMax,
                    decimal expressDeliveryStandardWeight,
                    int expressCostFree,
                    int expressCostMin,
                    DateTime expressStartAt,
                    DateTime expressEndsAt,
                    int expressDeliveryTime,
                    string deliveryStartTime,
                    bool isDefaultInCity,
                    int minCostForDelivery,
                    int minCostForFreeDelivery,
                    int minCostForPickup,
                    int minCostForCarPickup,
                    int minCostAdultForPickup,
                    int minCostAdultForCarPickup,
                    int maxDeliveryWeightKg,
                    int maxPickupWeightKg,
                    int maxCarPickupWeightKg,
                    ReplacementsCollection replacements,
                    string? distanceFromUserLocation,
                    decimal deliveryStandardWeight)
        {
            Id             = id;
            Name           = name;
            Address        = address;
            WorkingHours   = workingHours;
            City           = city;
            HasExpressDelivery             = hasExpressDelivery;
            HasExpressDeliveryStartAndEnd  = hasExpressDeliveryStartAndEnd;
            HasDelivery                    = hasDelivery;
            HasStorePickUp                 = hasStorePickUp;
            HasCarPickup                   = hasCarPickup;
            HasStoreOnlinePayment          = hasStoreOnlinePayment;
            HasStoreOfflinePayment         = hasStoreOfflinePayment;
            HasStorePickupPoint            = hasStorePickupPoint;
            HasDeliveryToDoor              = hasDeliveryToDoor;
            ExpressWeightMax               = expressWeightMax;
            ExpressDeliveryStandardWeight  = expressDeliveryStandardWeight;
            ExpressCostFree                = expressCostFree;
            ExpressCostMin                 = expressCostMin;
            ExpressStartAt                 = expressStartAt;
            ExpressEndsAt                  = expressEndsAt;
            ExpressDeliveryTime            = expressDeliveryTime;
            DeliveryStartTime              = deliveryStartTime;
            IsDefaultInCity                = isDefaultInCity;
            // The argument order matches MinCostsData's parameters: delivery, express, free
            // delivery, free express, then pickup and car pickup, then their adult variants.
            // expressCostMin and expressCostFree are therefore kept twice, once in the Express
            // properties and once inside MinCosts.
            MinCosts                       = new MinCostsData(minCostForDelivery, expressCostMin, minCostForFreeDelivery, expressCostFree, minCostForPickup, minCostForCarPickup, minCostAdultForPickup, minCostAdultForCarPickup);

            MaxDeliveryWeightKg            = maxDeliveryWeightKg;
            MaxPickupWeightKg              = maxPickupWeightKg;
            MaxCarPickupWeightKg           = maxCarPickupWeightKg;
            Replacements                   = replacements;
            DistanceFromUserLocation       = distanceFromUserLocation;
            DeliveryStandardWeight         = deliveryStandardWeight;
        }

        /// <summary>
        /// Nullable here, but the mapper passes an empty string rather than null when the shop DTO
        /// has no value.
        /// </summary>
        public string? DeliveryStartTime { get; set; }

        /// <summary>
        /// When the DTO has no parsable express window, the mapper fills both bounds with the UTC
        /// time at mapping and HasExpressDeliveryWithTimePeriod is false. Check that flag before
        /// treating these two values as a real window.
        /// </summary>
        public DateTime ExpressEndsAt { get; set; }

        public DateTime ExpressStartAt { get; set; }

        public int ExpressWeightMax { get; set; }

        public decimal ExpressDeliveryStandardWeight { get; set; }

        public int ExpressCostMin { get; set; }

        public int ExpressCostFree { get; set; }

        public int ExpressDeliveryTime { get; set; }

        /// <summary>
        /// Set from whether the shop's receive methods include express delivery. Whether a time
        /// window also exists is a separate question, answered by HasExpressDeliveryWithTimePeriod.
        /// </summary>
        public bool HasExpressDelivery { get; private set; }

        /// <summary>
        /// Private; set in the constructor and transferred by Copy together with the express
        /// bounds.
        /// </summary>
        private bool HasExpressDeliveryStartAndEnd { get; set; }

        /// <summary>
        /// True only when express is offered and both bounds were parsed. For example, express
        /// offered with a blank start string gives false.
        /// </summary>
        public bool HasExpressDeliveryWithTimePeriod => HasExpressDelivery && HasExpressDeliveryStartAndEnd;

        public int Id { get; private set; }

        public string Name { get; private set; }

        public string Address { get; private set; }

        public string WorkingHours { get; private set; }

        public bool HasDelivery { get; private set; }

        public bool HasDeliveryToDoor { get; private set; }

        public bool HasStorePickUp { get; private set; }

        public bool HasCarPickup { get; private set; }

        public bool HasStoreOnlinePayment { get; private set; }

        public bool HasStoreOfflinePayment { get; private set; }

        /// <summary>
        /// Unlike the other capability flags, this one has a public setter, so it can change after
        /// construction.
        /// </summary>
        public bool HasStorePickupPoint { get; set; }

        public City City { get; private set; }

        public bool IsDefaultInCity { get; private set; }

        public MinCostsData MinCosts { get; private set; }

        /// <summary>
        /// The mapper puts int.MaxValue in this limit and the two below when the shop DTO has no
        /// section for that method.
        /// </summary>
        public int MaxDeliveryWeightKg { get; private set; }

        public int MaxPickupWeightKg { get; private set; }

        public int MaxCarPickupWeightKg { get; private set; }

        public ReplacementsCollection Replacements { get; private set; }

        public string? DistanceFromUserLocation { get; private set; }

        public decimal DeliveryStandardWeight { get; private set; }

        /// <summary>
        /// Only Delivery and ExpressDelivery have a standard weight. Pickup, CarPickup and any
        /// other method yield 0.
        /// </summary>
        public decimal GetStandardWeightForDeliveryType(ReceivingMethod receivingMethod)
        {
            return receivingMethod switch
            {
                ReceivingMethod.Delivery => DeliveryStandardWeight,
                ReceivingMethod.ExpressDelivery => ExpressDeliveryStandardWeight,
                _ => 0
            };
        }

        /// <summary>
        /// Equals and GetHashCode both use Id only, so stores are matched by Id in sets and
        /// lookups. Because Copy can change Id, a store that sits in a hash-based collection while
        /// Copy runs stays filed under its old hash.
        /// </summary>
        public override int GetHashCode() => Id.GetHashCode();

        public override bool Equals(object? obj)
        {
            return obj is Store store &&
                   store.Id == Id;
        }

        /// <summary>
        /// Overwrites this instance in place so existing references see the new store.
        /// HasStorePickupPoint and HasExpressDeliveryStartAndEnd are copied as well, so the target
        /// takes the source's values for them.
        /// </summary>
        public void Copy(Store from)
        {
            // City, MinCosts and Replacements are reference types assigned as they are, so after
            // the copy the target shares those objects with the source.
            Id = from.Id;
            Name = from.Name;
            Address = from.Address;
            WorkingHours = from.WorkingHours;
            City = from.City;
            HasDelivery = from.HasDelivery;
            HasExpressDelivery = from.HasExpressDelivery;
            ExpressWeightMax = from.ExpressWeightMax;
            ExpressDeliveryStandardWeight = from.ExpressDeliveryStandardWeight;
            ExpressCostFree = from.ExpressCostFree;
            ExpressEndsAt = from.ExpressEndsAt;
            ExpressStartAt = from.ExpressStartAt;
            ExpressCostMin = from.ExpressCostMin;
            ExpressDeliveryTime = from.ExpressDeliveryTime;
            DeliveryStartTime = from.DeliveryStartTime;
            HasStorePickUp = from.HasStorePickUp;
            HasCarPickup = from.HasCarPickup;
            HasStoreOnlinePayment = from.HasStoreOnlinePayment;
            HasStoreOfflinePayment = from.HasStoreOfflinePayment;
            IsDefaultInCity = from.IsDefaultInCity;
            MinCosts = from.MinCosts;
            MaxDeliveryWeightKg = from.MaxDeliveryWeightKg;
            MaxPickupWeightKg = from.MaxPickupWeightKg;
            MaxCarPickupWeightKg = from.MaxCarPickupWeightKg;
            Replacements = from.Replacements;
            DistanceFromUserLocation = from.DistanceFromUserLocation;
            DeliveryStandardWeight = from.DeliveryStandardWeight;
            HasDeliveryToDoor = from.HasDeliveryToDoor;
            HasStorePickupPoint = from.HasStorePickupPoint;
            HasExpressDeliveryStartAndEnd = from.HasExpressDeliveryStartAndEnd;
        }

        /// <summary>
        /// Объект, объединяющий всю минимальную стоимость для различных способов получения
        /// </summary>
        public sealed class MinCostsData
        {
            /// <summary>
            /// Only the two free-delivery thresholds are exposed as properties; these per-method
            /// minimums can be read only through GetMinCost.
            /// </summary>
            private readonly int _minCostForDelivery;
            private readonly int _minCostForExpressDelivery;
            private readonly int _minCostForPickup;
            private readonly int _minCostForCarPickup;
            private readonly int _minCostAdultForPickup;
            private readonly int _minCostAdultForCarPickup;

            public MinCostsData(int minCostForDelivery,
                                int minCostForExpressDelivery,
                                int minCostForFreeDelivery,
                                int minCostForFreeExpressDelivery,
                                int minCostForPickup,
                                int minCostForCarPickup,
                                int minCostAdultForPickup,
                                int minCostAdultForCarPickup)
            {
                _minCostForDelivery = minCostForDelivery;
                _minCostForExpressDelivery = minCostForExpressDelivery;
                _minCostForPickup = minCostForPickup;
                _minCostForCarPickup = minCostForCarPickup;
                _minCostAdultForPickup = minCostAdultForPickup;
                _minCostAdultForCarPickup = minCostAdultForCarPickup;

                MinCostForFreeDelivery      = minCostForFreeDelivery;
                MinCostForFreeExpressDelivery      = minCostForFreeExpressDelivery;
            }

            public int MinCostForFreeDelivery { get; }

            public int MinCostForFreeExpressDelivery { get; }

            /// <summary>
            /// Adult minimums apply only to Pickup and CarPickup; Delivery and ExpressDelivery
            /// ignore isAdultInCart. For any other method, the result is the largest of the
            /// delivery, pickup and car pickup minimums, leaving out express and the adult values.
            /// For example, delivery 500, pickup 300 and car pickup 700 give 700.
            /// </summary>
            public int GetMinCost(ReceivingMethod deliveryMethod, bool isAdultInCart)
            {
                return deliveryMethod switch
                {
                    ReceivingMethod.ExpressDelivery => _minCostForExpressDelivery,
                    ReceivingMethod.Delivery => _minCostForDelivery,
                    ReceivingMethod.Pickup => isAdultInCart ? _minCostAdultForPickup : _minCostForPickup,
                    ReceivingMethod.CarPickup => isAdultInCart ? _minCostAdultForCarPickup : _minCostForCarPickup,
                    _ => Math.Max(_minCostForDelivery, Math.Max(_minCostForPickup, _minCostForCarPickup))
                };
            }
        }
    }
}
