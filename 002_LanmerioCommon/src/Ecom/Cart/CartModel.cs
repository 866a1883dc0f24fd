/*
 * Holds one mapped cart: available and unavailable offers, discounts, delivery prices, total
 * weight, subtotal, total and the stamp-discount flag. The constructor builds new List objects
 * from the given sequences, so later adds or removes on the model do not change the source
 * collections.
 */
using System.Collections.Generic;

namespace Lanmerio.Common.Ecom.Cart
{
    public class CartModel
    {
        public CartModel(IEnumerable<ProductOffer> items, IEnumerable<ProductOffer> itemsUnavailable, IEnumerable<CartDiscount> discounts,
            decimal summaryDeliveryTotalPrice, decimal summaryDeliveryPrice, decimal summaryDeliveryOverPrice, decimal summaryTotalWeight, decimal subtotal, decimal total, bool stampDiscount)
        {
            // Each sequence is enumerated here, once. A null sequence makes the List constructor
            // throw ArgumentNullException.
            Items = new(items);
            ItemsUnavailable = new(itemsUnavailable);
            Discounts = new(discounts);
            DeliveryTotalPrice = summaryDeliveryTotalPrice;
            DeliveryPrice = summaryDeliveryPrice;
            DeliveryOverPrice = summaryDeliveryOverPrice;
            TotalWeight = summaryTotalWeight;
            Subtotal = subtotal;
            Total = total;
            HasStampDisccount = stampDiscount;
        }

        public List<ProductOffer> Items { get; set; }
        public List<ProductOffer> ItemsUnavailable { get; set; }
        public List<CartDiscount> Discounts { get; set; }
        public decimal DeliveryTotalPrice { get; set; }
        public decimal TotalWeight { get; set; }
        public decimal DeliveryPrice { get; set; }
        public decimal DeliveryOverPrice { get; set; }
        /// <summary>
        /// Subtotal, Total and HasStampDisccount are set only at construction, unlike the delivery
        /// and weight values, which can be reassigned.
        /// </summary>
        public decimal Subtotal { get; }
        public decimal Total { get; }
        public bool HasStampDisccount { get; }
    }
}
