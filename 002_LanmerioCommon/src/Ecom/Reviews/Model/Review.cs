/*
 * App-side review. Images and Comments start as empty lists, and ReviewMapper also fills them with
 * non-null lists, so views can iterate without null checks.
 */
using System;
using System.Collections.Generic;
using Lanmerio.Common.Ecom.Reviews.DTO;

namespace Lanmerio.Common.Ecom.Reviews.Model
{
    public class Review
    {
        public int Id { get; set; }
        public string ExternalId { get; set; }
        public DateTime CreatedAt { get; set; }
        public string UserName { get; set; }
        public int Rate { get; set; }
        public string Text { get; set; }
        public List<ReviewImage> Images { get; set; } = new List<ReviewImage>();
        public List<ReviewComment> Comments { get; set; } = new List<ReviewComment>();
    }
}
