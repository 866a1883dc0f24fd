using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// Body of PUT /lk/address: the one address to store for the customer.
    /// </summary>
    public class SetAddressRequest
    {
        public SetAddressRequest(UserAddress address)
        {
            Address = address;
        }

        [JsonProperty("address")]
        public UserAddress Address { get; set; }
    }
}
