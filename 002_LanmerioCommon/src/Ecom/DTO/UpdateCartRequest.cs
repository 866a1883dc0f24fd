using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// Запрос на обновление данных корзины, на пример, установка время прибытия курьера в магазин
    /// </summary>
    public class UpdateCartRequest
    {
        /// <summary>
        /// Both values are also settable afterwards; the constructor only fills them at once.
        /// </summary>
        public UpdateCartRequest(string merchantId, int arrived)
        {
            MerchantId = merchantId;
            // Seconds, per the property comment, so ten minutes is 600.
            Arrived = arrived;
        }

        /// <summary>
        /// Идентификатор магазина. При заказе с сайта требуется только в том случае, когда не согласуется адрес доставки с нашей базой адресов
        /// </summary>
        [JsonProperty("merchantId")]
        public string MerchantId { get; set; }

        /// <summary>
        /// Время прибытия курьера в магазин, в секундах.
        /// </summary>
        [JsonProperty("arrived")]
        public int Arrived { get; set; }
    }
}
