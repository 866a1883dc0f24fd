using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// An amount of money; it converts to its decimal value.
    /// </summary>
    public class Money
    {
        [JsonProperty("value")]
        public decimal Value { get; set; }

        public static explicit operator decimal(Money money) => money.Value;
    }
}
