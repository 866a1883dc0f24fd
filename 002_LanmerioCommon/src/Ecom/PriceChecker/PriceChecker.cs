/*
 * Handles a barcode scan at a price checker. The barcode is parsed as a number and sent to
 * PriceCheckerService to find a product code. The scan is then optionally reported back through
 * the same service as an event. Finally, the code is resolved to full product details for the
 * store held in PriceCheckerContext. The DTO classes are the JSON shapes for those service calls,
 * and their JsonProperty names fix the wire keys. The store, user profile and admin config are
 * read from the injected contexts at call time.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.PersonalCabinet;
using DryIoc;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.PriceChecker
{
    public class PriceCheckerMiddleWareEventDto
    {
        [JsonProperty("name")] public string Name { get; set; }

        [JsonProperty("value")] public ValueDto ValueDto { get; set; }
    }

    public class PriceCheckerRequestDto
    {
        [JsonProperty("eans")] public List<long> Eans { get; set; }
    }

    public class PriceCheckerResponseDto
    {
        [JsonProperty("ean")] public long? Ean { get; set; }

        [JsonProperty("name")] public string Name { get; set; }

        [JsonProperty("image_id")] public long? ImageId { get; set; }

        [JsonProperty("image_url")] public string ImageUrl { get; set; }
        
        [JsonProperty("type")] public string Type { get; set; }
        
        [JsonProperty("code")] public string Code { get; set; }
    }

    public class ValueDto
    {
        [JsonProperty("client_id")] public string ClientId { get; set; }

        [JsonProperty("store_id")] public string StoreId { get; set; }

        [JsonProperty("EAN")] public string Ean { get; set; }

        [JsonProperty("name")] public string Name { get; set; }

        [JsonProperty("response_code")]
        public long ResponseCode { get; set; }
    }

    public class PriceChecker
    {
        private readonly PriceCheckerService _priceCheckerService;
        private readonly IProductsRepository _productsRepository;
        private readonly PriceCheckerContext _priceCheckerContext;
        private readonly IUserContext _userContext;
        private readonly IAdminContext _adminContext;

        public PriceChecker(PriceCheckerService priceCheckerService, PriceCheckerContext priceCheckerContext,
            IUserContext userContext, IAdminContext adminContext)
        {
            _priceCheckerService = priceCheckerService;
            _priceCheckerContext = priceCheckerContext;
            _userContext = userContext;
            _adminContext = adminContext;
            // The products repository comes from the container resolver instead of the
            // constructor, so it has to be registered by the time a PriceChecker is built.
            _productsRepository = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<IProductsRepository>();

        }

        /// <summary>
        /// Looks the barcode up in the price checker's store and returns the product with its
        /// price there, or null when the code is not a number, no store is chosen, or nothing is
        /// found. Each lookup is reported as an event when the admin config enables them.
        /// </summary>
        public async Task<ProducModels.Product?> Validate(string barcode)
        {
            var store = _priceCheckerContext.PriceCheckerStore;
            // TryParse rejects empty, non-numeric and out-of-range text, so input such as "12ab"
            // returns null before any service call.
            if (store == null || !long.TryParse(barcode, out var ean))
            {
                return null;
            }

            var lookup = await _priceCheckerService.ProductsByEan(new PriceCheckerRequestDto { Eans = new List<long> { ean } });
            // Only the first result with a non-empty Code counts. A failed call leaves found null
            // but still goes on to the event below.
            var found = lookup.IsSuccess
                ? lookup.Value.FirstOrDefault(x => !string.IsNullOrEmpty(x.Code))
                : null;

            if (_adminContext.AppConfig?.PriceCheckerMWEventsEnabled ?? false)
            {
                await _priceCheckerService.Events(new PriceCheckerMiddleWareEventDto
                {
                    Name = "price_check_scan",
                    ValueDto = new ValueDto
                    {
                        ClientId = _userContext.Profile?.ClientAccountId ?? string.Empty,
                        StoreId = store.Id.ToString(),
                        Ean = barcode,
                        Name = found?.Name ?? string.Empty,
                        ResponseCode = lookup.IsSuccess ? 200 : lookup.Error.statusCode
                    }
                });
            }

            // The event is awaited before this point, so a scan is reported even when no product
            // is returned.
            if (found == null)
            {
                return null;
            }

            var product = await _productsRepository.GetProductDetailAsync(found.Code, store.Id, null);

            return product.IsSuccess ? product.Value : null;
        }
    }
}
