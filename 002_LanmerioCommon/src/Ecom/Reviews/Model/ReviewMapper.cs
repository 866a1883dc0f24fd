/*
 * Converts reviews DTOs into Model objects through overloaded Map methods. The response overload
 * maps each ReviewDto, which in turn maps its image and comment lists. Null or empty input lists
 * become new empty lists, so callers always get non-null collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.Ecom.Reviews.DTO;

namespace Lanmerio.Common.Ecom.Reviews.Model
{
    public static class ReviewMapper
    {
        public static Rate Map(RateDto rateDto)
        {
            // A null Rating becomes 0 and is then rounded to one decimal; for example, 4.46
            // becomes 4.5.
            return new Rate
            {
                Rating = Math.Round(rateDto.Rating ?? 0, 1),
                Rate1 = rateDto.Rate1,
                Rate2 = rateDto.Rate2,
                Rate3 = rateDto.Rate3,
                Rate4 = rateDto.Rate4,
                Rate5 = rateDto.Rate5,
                ReviewsCount = rateDto.ReviewsCount
            };
        }

        public static List<ReviewImage> Map(List<ReviewImageDto> list)
        {
            // A null list from JSON becomes an empty list here, so Review.Images is non-null after
            // mapping.
            if (list == null || !list.Any())
            {
                return new List<ReviewImage>();
            }

            return list.Select(img => new ReviewImage
            {
                Url = img.Url,
                ThumbnailUrl = img.ThumbnailUrl
            }).ToList();
        }

        public static List<ReviewComment> Map(List<ReviewCommentDto> list)
        {
            if (list == null || !list.Any())
            {
                return new List<ReviewComment>();
            }

            // Expanded is not copied, so it stays false on each new comment.
            return list.Select(c => new ReviewComment
            {
                Id = c.Id,
                Author = c.Author,
                CreatedAt = c.CreatedAt,
                Text = c.Text
            }).ToList();
        }

        public static Review Map(ReviewDto review)
        {
            return new Review
            {
                Id = review.Id,
                ExternalId = review.ExternalId,
                CreatedAt = review.CreatedAt,
                UserName = review.UserName,
                Rate = review.Rate,
                Text = review.Text,
                Images = Map(review.Images),
                Comments = Map(review.Comments)
            };
        }

        /// <summary>
        /// Data?. covers a response without a data block; such a response, or one with no reviews,
        /// yields an empty list.
        /// </summary>
        public static List<Review> Map(ReviewsResponseDto response)
        {
            if (response.Data?.Reviews == null || !response.Data.Reviews.Any())
            {
                return new List<Review>();
            }

            return response.Data.Reviews.Select(dto => Map(dto)).ToList();
        }
    }
}
