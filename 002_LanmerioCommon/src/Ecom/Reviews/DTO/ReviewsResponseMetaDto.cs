/*
 * Response metadata holding the pagination block.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.Reviews.DTO
{
    public class ReviewsResponseMetaDto
    {
        [JsonProperty(PropertyName = "pagination")]
        public ReviewsPaginationDto Pagination { get; set; }
    }
}
