/*
 * Image reference that holds only an optional numeric id.
 */
#nullable enable

#region

using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {
    
    public class Image {
        
        [JsonProperty("id")]
        public long? Id { get; set; }

    }

}
