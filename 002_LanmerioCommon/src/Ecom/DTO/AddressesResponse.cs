/*
 * Shape of an address list response; Json.NET throws if the "addresses" key is missing or null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    public class AddressesResponse
    {
        [JsonProperty("addresses", Required = Required.Always)]
        public List<UserAddress> Addresses { get; set; }
    }
}
