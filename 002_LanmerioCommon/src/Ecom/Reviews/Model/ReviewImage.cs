/*
 * Image link pair for a review, copied from ReviewImageDto.
 */
namespace Lanmerio.Common.Ecom.Reviews.Model
{
    public class ReviewImage
    {
        public string Url { get; set; }
        public string ThumbnailUrl { get; set; }
    }
}
