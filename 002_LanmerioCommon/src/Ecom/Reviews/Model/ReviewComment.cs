/*
 * Reply to a review. Expanded is UI state that ReviewMapper does not fill, so it starts false.
 */
using System;

namespace Lanmerio.Common.Ecom.Reviews.Model
{
    public class ReviewComment
    {
        public int Id { get; set; }
        public string Author { get; set; }
        public DateTime? CreatedAt { get; set; }
        public string Text { get; set; }
        public bool Expanded { get; set; }
    }
}
