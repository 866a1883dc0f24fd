/*
 * Json shape of a product's rating summary: the average rating, the review total and the per-star
 * counts from rate5 down to rate1.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.Reviews.DTO
{
    public class RateDto
    {
        /// <summary>
        /// Nullable with a 0 initializer, so a missing key leaves 0 while an explicit JSON null
        /// becomes null. ReviewMapper.Map treats null as 0.
        /// </summary>
        [JsonProperty(PropertyName = "rating")] 
        public double? Rating { get; set; } = 0;
        
        /// <summary>
        /// NullValueHandling.Ignore skips a JSON null here, leaving the int at 0 instead of failing
        /// to convert. The same holds for the star counts below.
        /// </summary>
        [JsonProperty(PropertyName = "reviews_qnt", NullValueHandling = NullValueHandling.Ignore)]
        public int ReviewsCount { get; set; }
        
        [JsonProperty(PropertyName = "rate5", NullValueHandling = NullValueHandling.Ignore)]
        public int Rate5 { get; set; }
        
        [JsonProperty(PropertyName = "rate4", NullValueHandling = NullValueHandling.Ignore)]
        public int Rate4 { get; set; }
        
        [JsonProperty(PropertyName = "rate3", NullValueHandling = NullValueHandling.Ignore)]
        public int Rate3 { get; set; }
        
        [JsonProperty(PropertyName = "rate2", NullValueHandling = NullValueHandling.Ignore)]
        public int Rate2 { get; set; }
        
        [JsonProperty(PropertyName = "rate1", NullValueHandling = NullValueHandling.Ignore)]
        public int Rate1 { get; set; }
    }
}
