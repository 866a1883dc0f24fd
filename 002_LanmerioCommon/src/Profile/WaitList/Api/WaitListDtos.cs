/*
 * Request and response shapes for the wait-list API, nested in one container class and mapped to
 * JSON with Newtonsoft attributes. Add and delete answers share ProductData, which carries the
 * list's counts and product ids. The list query returns categories with full products, and the
 * notification query returns counts plus one product to announce. Several collections and nested
 * objects are initialised so that a response missing those keys still yields empty values instead
 * of null.
 */
#nullable disable
using Lanmerio.Common.Ecom.DTO;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Lanmerio.Common.Profile.WaitList.Api
{
    public class WaitListDtos
    {
        // Delete

        public class DeleteDto
        {
            [JsonProperty("errors")]
            public List<ErrorDto> Errors { get; set; }
            /// <summary>
            /// Because it is initialised here, a response without "data" keeps an empty object; an
            /// explicit JSON null still replaces it.
            /// </summary>
            [JsonProperty("data")]
            public ProductData Data { get; set; } = new();
        }

        // Add

        public class AddDto
        {
            [JsonProperty("errors")]
            public List<ErrorDto> Errors { get; set; }
            [JsonProperty("data")]
            public ProductData Data { get; set; } = new();
        }
        public class AddRequestDto
        {
            [JsonProperty("gima_id")]
            public int GimaId { get; set; }
            /// <summary>
            /// StoreId travels as "merchant_id"; the C# name and the JSON key differ here and in
            /// the other store fields.
            /// </summary>
            [JsonProperty("merchant_id")]
            public int StoreId { get; set; }
        }

        // Delete

        public class DeleteRequestDto
        {
            [JsonProperty("gima_id")]
            public int GimaId { get; set; }
        }

        // WaitListProducts

        public class WaitListRequestDto
        {
            [JsonProperty("merchant_id")]
            public int StoreId { get; set; }
            /// <summary>
            /// Sent with every list request; false is written out too, since it is a plain bool.
            /// </summary>
            [JsonProperty("only_active")]
            public bool OnlyActive { get; set; }
            /// <summary>
            /// Under Newtonsoft's default settings, a null category is serialised as a JSON null.
            /// </summary>
            [JsonProperty("category_code")]
            public string Category { get; set; }
        }

        // GetNotification

        public class NotificationRequestDto
        {
            [JsonProperty("merchant_id")]
            public int StoreId { get; set; }
        }

        public class NotificationResponseDto
        {
            [JsonProperty("data")]
            public WaitListNotificationDto DataForNotification { get; set; } = new();
        }

        // Common

        public class ProductData
        {
            /// <summary>
            /// The all-products count differs from the active-only count that follows; gima_ids
            /// lists the product ids.
            /// </summary>
            [JsonProperty("qty_all_products_in_waitlist")]
            public int QtyAllProductsInWaitList { get; set; }
            [JsonProperty("qty_active_products_in_waitlist")]
            public int QtyActiveProductsInWaitList { get; set; }
            [JsonProperty("gima_ids")]
            public List<int> GimaIds { get; set; } = new();
        }

        /// <summary>
        /// Unlike the other responses, Data has no initialiser and is null when the key is missing.
        /// </summary>
        public class WaitListProductsDto
        {
            [JsonProperty("data")]
            public WaitListData Data { get; set; }
        }


        public class WaitListData
        {
            [JsonProperty("qty_all_products_in_waitlist")]
            public int QtyAllProductsInWaitList { get; set; }
            [JsonProperty("qty_active_products_in_waitlist")]
            public int QtyActiveProductsInWaitList { get; set; }
            [JsonProperty("gima_ids")]
            public List<int> GimaIds { get; set; } = new();
            [JsonProperty("categories")]
            public List<WaitListCategory> Categories { get; set; } = new();
            [JsonProperty("categories_preview")]
            public List<WaitListCategoryPreview> CategoriesPreview { get; set; } = new();
        }

        public class ErrorDto
        {
            [JsonProperty("code")]
            public string Code { get; set; }
            [JsonProperty("message")]
            public string Message { get; set; }
        }

        /// <summary>
        /// Has the same fields as WaitListCategory minus id and products; the counter is nullable,
        /// so an absent count stays null instead of 0.
        /// </summary>
        public class WaitListCategoryPreview
        {
            [JsonProperty("code")]
            public string Code { get; set; }
            [JsonProperty("name")]
            public string Name { get; set; }
            [JsonProperty("products_counter")]
            public int? ProductsCounter { get; set; }

        }

        public class WaitListCategory
        {
            [JsonProperty("id")]
            public int? Id { get; set; }
            [JsonProperty("code")]
            public string Code { get; set; }
            [JsonProperty("name")]
            public string Name { get; set; }
            [JsonProperty("products_counter")]
            public int? ProductsCounter { get; set; }
            [JsonProperty("products")]
            public List<ProductDto> Products { get; set; } = new();
        }

        public class WaitListNotificationDto
        {
            /// <summary>
            /// The flag says whether a notice is due; the quantities repeat the list counts.
            /// </summary>
            [JsonProperty("notification_required")]
            public bool NotificationRequired { get; set; }
            [JsonProperty("qty_all_products_in_waitlist")]
            public int QtyAllProductsInWaitList { get; set; }
            [JsonProperty("qty_active_products_in_waitlist")]
            public int QtyActiveProductsInWaitList { get; set; }
            [JsonProperty("qty_products_for_notification")]
            public int QtyProductsForNotification { get; set; }
            [JsonProperty("notification_data")]
            public NotificationData Data { get; set; } = new ();
        }
        /// <summary>
        /// Holds the count again together with a single product; Product has no initialiser and may
        /// be null.
        /// </summary>
        public class NotificationData
        {
            [JsonProperty("qty_products_for_notification")]
            public int QtyProductsForNotification { get; set; }
            [JsonProperty("product_for_notification")]
            public ProductDto Product { get; set; }
        }
    }
}
