/*
 * Json shapes of one review as the server sends it, with its attached images and reply comments.
 * ReviewMapper turns these into the Model classes.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.Reviews.DTO
{
    public class ReviewDto
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "external_id")]
        public string ExternalId { get; set; }
        
        /// <summary>
        /// This is non-nullable, so a null created_at fails deserialization, unlike the nullable
        /// CreatedAt on comments.
        /// </summary>
        [JsonProperty(PropertyName = "created_at")]
        public DateTime CreatedAt { get; set; }
        
        [JsonProperty(PropertyName = "user_name")]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "rate")]
        public int Rate { get; set; }
        
        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }
        
        /// <summary>
        /// May arrive null or empty; ReviewMapper maps both cases to an empty list, and the same
        /// goes for Comments.
        /// </summary>
        [JsonProperty(PropertyName = "images")]
        public List<ReviewImageDto> Images { get; set; }
        
        [JsonProperty(PropertyName = "comments")]
        public List<ReviewCommentDto> Comments { get; set; }
    }

    /// <summary>
    /// Full-size and thumbnail image addresses for one review image.
    /// </summary>
    public class ReviewImageDto
    {
        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }
        
        [JsonProperty(PropertyName = "thumbnail_url")]
        public string ThumbnailUrl { get; set; }
    }

    /// <summary>
    /// A reply attached to a review, whose created_at may be absent or null.
    /// </summary>
    public class ReviewCommentDto
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "author")]
        public string Author { get; set; }

        [JsonProperty(PropertyName = "created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }
    }
}
