// Stand-in for the app's product-review servers (the e-commerce review endpoints and the review
// partner): a review sent is kept and read back with the product's reviews.
using Lanmerio.Common.Ecom.Reviews.DTO;
using Lanmerio.Common.Reviews;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Lanmerio.Backend;

public static class Reviews
{
    private static int _nextImage = 7001;

    private static IResult Add(State s, string gimaId, string userName, int rate, string text, IEnumerable<int> images)
    {
        lock (s.Gate)
        {
            var review = new ReviewDto
            {
                Id = s.Reviews.Count + 1,
                ExternalId = Guid.NewGuid().ToString("N"),
                CreatedAt = DateTime.Now,
                UserName = string.IsNullOrEmpty(userName) ? "Покупатель" : userName,
                Rate = Math.Clamp(rate, 1, 5),
                Text = text ?? "",
                Images = (images ?? Enumerable.Empty<int>()).Select(i => new ReviewImageDto { Url = $"https://img.example.org/review/{i}.jpg", ThumbnailUrl = $"https://img.example.org/review/{i}_s.jpg" }).ToList(),
                Comments = new()
            };
            var stored = JObject.FromObject(review);
            stored["gima_id"] = gimaId;
            s.Reviews.Add(stored);
            return Wire.Json(new AddReviewResponseDto { Message = "OK", ReviewId = review.ExternalId });
        }
    }

    public static void Map(RouteGroupBuilder ecom, WebApplication app, State s)
    {
        ecom.MapPost("/reviews/reviews", async (HttpRequest r) =>
        {
            var body = await Wire.Read<ReviewsRequestBodyDto>(r);
            lock (s.Gate)
            {
                var gima = body?.GimaId ?? s.ProductByCode(body?.Code)?.GimaId;
                var all = s.Reviews.Where(x => (string)x["gima_id"] == gima).Select(x => x.ToObject<ReviewDto>()).OrderByDescending(x => x.CreatedAt).ToList();
                var offset = int.TryParse(body?.Pagination?.Cursor, out var c) ? c : 0;
                var limit = body?.Pagination?.Limit > 0 ? body.Pagination.Limit : 20;
                return Wire.Json(new ReviewsResponseDto
                {
                    Data = new ReviewsResponseDataDto { Count = all.Count, Reviews = all.Skip(offset).Take(limit).ToList() },
                    Meta = new ReviewsResponseMetaDto { Pagination = new ReviewsPaginationDto { Cursor = offset.ToString(), Limit = limit, NextCursor = offset + limit < all.Count ? (offset + limit).ToString() : null } }
                });
            }
        });

        ecom.MapGet("/reviews/check-adding", (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            var gima = Wire.Query(r, "soldadex_id");
            lock (s.Gate)
            {
                var status = s.ProductByCode(gima) == null ? CheckAddingStatus.NoProduct
                    : s.Reviews.Any(x => (string)x["gima_id"] == gima && (string)x["phone"] == user.Phone) ? CheckAddingStatus.AlreadyReviewed
                    : CheckAddingStatus.CanReview;
                return Wire.Json(new CheckAddingResponseDto { Data = new CheckAddingDataDto { Result = status } });
            }
        });

        ecom.MapPost("/reviews/upload-images", async (HttpRequest r) =>
        {
            if (Stores.User(s, r) == null) return Stores.Unauthorized();
            var count = r.HasFormContentType ? (await r.ReadFormAsync()).Files.Count : 0;
            var ids = Enumerable.Range(0, count).Select(_ => Interlocked.Increment(ref _nextImage)).ToList();
            return Wire.Json(new UploadImagesResponseDto { Data = new DataDto { Images = ids } });
        });

        ecom.MapPost("/reviews/create", async (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            var body = await Wire.Read<ReviewCreateRequestDto>(r);
            var gima = body?.GimaId?.ToString();
            lock (s.Gate)
            {
                if (s.ProductByCode(gima) == null) return Wire.Json(new AddReviewResponseDto { Message = "Товар не найден" }, 404);
            }
            var result = Add(s, gima, user.Profile?.GivenName, body?.Rate ?? 5, body?.Review, body?.Images);
            lock (s.Gate) s.Reviews[^1]["phone"] = user.Phone;
            return result;
        });

        // The review partner: the product is its sku (the gima id). It accepts the review; the app lists
        // the e-commerce reviews, which keep the same review from /reviews/create.
        app.MapPost("/v2.1/clients/{clientId}/reviews/Product/{sku}", (string clientId, string sku) =>
            Wire.Json(new AddReviewResponseDto { Message = "OK", ReviewId = Guid.NewGuid().ToString("N") }));
    }
}
