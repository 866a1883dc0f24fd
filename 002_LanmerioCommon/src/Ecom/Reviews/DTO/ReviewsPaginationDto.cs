/*
 * Cursor paging block used both in the reviews request body and in the response meta.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.Reviews.DTO
{
    public class ReviewsPaginationDto
    {
        [JsonProperty(PropertyName = "cursor", NullValueHandling = NullValueHandling.Ignore)]
        public string Cursor { get; set; }
        
        /// <summary>
        /// Ignore only affects null values. When serialized, a zero limit is still written, because
        /// an int is never null.
        /// </summary>
        [JsonProperty(PropertyName = "limit", NullValueHandling = NullValueHandling.Ignore)]
        public int Limit { get; set; }
        
        [JsonProperty(PropertyName = "next_cursor", NullValueHandling = NullValueHandling.Ignore)]
        public string NextCursor { get; set; }
        
        [JsonProperty(PropertyName = "previous_cursor", NullValueHandling = NullValueHandling.Ignore)]
        public string PreviousCursor { get; set; }
    }
}
