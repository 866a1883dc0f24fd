/*
 * Payload of a reviews response: the count sent as qnt and the list of reviews.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.Reviews.DTO
{
    public class ReviewsResponseDataDto
    {
        [JsonProperty(PropertyName = "qnt")]
        public int Count { get; set; }
        
        [JsonProperty(PropertyName = "reviews")]
        public List<ReviewDto> Reviews { get; set; }
    }
}
