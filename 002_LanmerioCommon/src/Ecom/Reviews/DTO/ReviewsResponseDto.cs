/*
 * Top-level reviews response. ReviewMapper reads only Data.Reviews and tolerates a missing data
 * block.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.Reviews.DTO
{
    public class ReviewsResponseDto
    {
        [JsonProperty(PropertyName = "data")]
        public ReviewsResponseDataDto Data { get; set; }
        
        [JsonProperty(PropertyName = "meta")]
        public ReviewsResponseMetaDto Meta { get; set; }
    }
}
