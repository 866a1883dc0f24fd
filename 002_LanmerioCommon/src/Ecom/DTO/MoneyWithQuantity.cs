using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// An amount of money with the number of items it is for.
    /// </summary>
    public class MoneyWithQuantity : Money
    {
        [JsonProperty("quantity")]
        public int Quantity { get; set; }
    }
}
