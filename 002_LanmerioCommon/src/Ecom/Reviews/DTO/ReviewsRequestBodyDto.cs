/*
 * Request body for fetching reviews, carrying the product identifiers gima_id and code plus
 * optional pagination. Null members are left out of the serialized JSON.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.Reviews.DTO
{
    public class ReviewsRequestBodyDto
    {
        [JsonProperty(PropertyName = "gima_id", NullValueHandling = NullValueHandling.Ignore)]
        public string GimaId { get; set; }
        
        [JsonProperty(PropertyName = "code", NullValueHandling = NullValueHandling.Ignore)]
        public string Code { get; set; }
        
        [JsonProperty(PropertyName = "pagination", NullValueHandling = NullValueHandling.Ignore)]
        public ReviewsPaginationDto Pagination { get; set; }
    }
}
