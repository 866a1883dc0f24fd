using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// Cart totals. Keys marked Required.Always make Newtonsoft.Json throw on deserialization if
    /// they are missing, and on serialization if they are null; the other members fall back to
    /// null, zero or false.
    /// </summary>
    public class Summary
    {
        /// <summary>
		/// Сумма
		/// </summary>
		[JsonProperty("sum", Required = Required.Always)]
        public Money Sum { get; set; }

        /// <summary>
        /// Бонусные баллы
        /// </summary>
        [JsonProperty("bonusGet")]
        public int BonusGet { get; set; }

        /// <summary>
        /// Скидка на доставку по штампу в зависимости от суммы в корзине
        /// </summary>
        [JsonProperty("stamp_discount")]
        public bool StampDiscount { get; set; }

        /// <summary>
		/// Сумма всего заказа с учетом скидок и доставки
		/// </summary>
		[JsonProperty("total", Required = Required.Always)]
        public Money Total { get; set; }

        /// <summary>
        /// Сумма корзины товаров 18+
        /// </summary>
        [JsonProperty("adultSum")]
        public MoneyWithQuantity AdultSum { get; set; }

        /// <summary>
        /// Сумма корзины всего, без товаров 18+
        /// </summary>
        [JsonProperty("nonAdultSum")]
        public MoneyWithQuantity NonAdultSum { get; set; }

        /// <summary>
        /// Список применённых скидок
        /// </summary>
        [JsonProperty("discounts", Required = Required.Always)]
        public List<DiscountDto> Discounts { get; set; }

        /// <summary>
        /// Список промо-кодов
        /// </summary>
        [JsonProperty("promoCodes", Required = Required.Always)]
        public List<Image> PromoCodes { get; set; }

        /// <summary>
        /// Общий вес корзины
        /// </summary>
        [JsonProperty("totalWeight", Required = Required.Always)]
        public decimal TotalWeight { get; set; }
        
        /// <summary>
        /// Стоимость доставки
        /// </summary>
        [JsonProperty("price")]
        public decimal DeliveryTotalPrice { get; set; }
        
        /// <summary>
        /// Цена доставки для отображения
        /// </summary>
        [JsonProperty("delivery_price")]
        public decimal DeliveryPrice { get; set; }
        
        
        /// <summary>
        /// Цена превышения доставки для отображения
        /// </summary>
        [JsonProperty("delivery_over_price")]
        public decimal DeliveryOverPrice { get; set; }

    }
}
