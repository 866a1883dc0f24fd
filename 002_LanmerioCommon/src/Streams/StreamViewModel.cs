/*
 * Backs a screen that shows a live stream page and reacts to product clicks from it. Each click
 * carries a feed product id, which is looked up through the products repository for the active
 * store. An add click queues a cart addition that is checked before it is added, and an open click
 * triggers navigation to product details. State moves only between Default and Error, through
 * OnError and OnRetry.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using static Lanmerio.Common.Streams.StreamsDtos;
using Newtonsoft.Json;
using AsyncAwaitBestPractices;
using Microsoft.Maui.Devices;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.Extensions;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Ecom.Products.ViewModels;

namespace Lanmerio.Common.Streams;

public class StreamViewModel : ScreenViewModel
{
    private readonly IProductsRepository _productsRepository;
    private readonly IEcomContext _ecomContext;
    private readonly Cart _cart;
    private readonly CheckProductUseCase _checkUseCase;
    /// <summary>
    /// Cart additions are enqueued here instead of being awaited in the click handler.
    /// </summary>
    private readonly TaskQueue _addItemQueue = new();
    
    private VisualState _state;

    public readonly string Title = "LIVE";
    public readonly string StreamUrl;
    public readonly string ErrorTitle = "Упс! Что-то пошло не так.";
    public readonly string ErrorMessage = "Небольшие технические проблемы,\nпопробуйте обновить экран.";

    public readonly
        UICommand<ProductDetailsViewModel.Parameter, ProductDetailsViewModel.Parameter>NavigateToProductDetailsCommand =
            new(p => p);
    
    public StreamViewModel(
        Parameter parameter,
        IProductsRepository productsRepository,
        IEcomContext ecomContext,
        Cart cart,
        CheckProductUseCase checkUseCase)
    {
        _productsRepository = productsRepository;
        _ecomContext = ecomContext;
        _cart = cart;
        _checkUseCase = checkUseCase;
        StreamUrl = parameter.StreamUrl;
    }
    
    public VisualState State
    {
        get => _state;
        private set => RaiseAndSetIfChanged(ref _state, value);
    }
    
    public void OnError() => State = VisualState.Error;
    
    public void OnRetry() => State = VisualState.Default;
    
    public async Task OnAddProductClicked(ProductJSDto productJsDto)
    {
        // A click with no feed id, a failed lookup or an empty result is ignored without any
        // feedback.
        if (productJsDto.FeedProductId is null) return;
        var result = await _productsRepository.GetProductsByGimaIdAsync(_ecomContext.ActiveStore.Id.ToString(),
            [productJsDto.FeedProductId]);
        if (!result.IsSuccess) return;
        var product = result.Value.FirstOrDefault();
        if (product is null) return;
        // The queued task is started with SafeFireAndForget, so the handler returns without
        // waiting for the cart work.
        _addItemQueue.Enqueue(() => AddOneItemToCartAsync(product)).SafeFireAndForget();
    }
    
    private async Task AddOneItemToCartAsync(Ecom.ProducModels.Product product)
    {
        // For a product with modifications the cart may hold several lines with the same Id, so
        // their quantities are summed; for example, lines of 2 and 3 give 5. Otherwise the first
        // matching line's quantity is used, or 0 if there is none.
        var countInCart = product.Modifications.Any()
            ? _cart.Items.Where(i => i.Id == product.Id).Sum(c => c.Qty)
            : _cart.Items.FirstOrDefault(i => i.Id == product.Id)?.Qty ?? 0;

        var productOffer = product.CreateOffer(countInCart, []);

        // The offer is built from the current count and checked first; if adding is refused, the
        // cart is left unchanged.
        if (!await _checkUseCase.CanAdd(product, productOffer)) return;
        await _cart.AddItem(productOffer);
        // The cart refresh is not awaited.
        _cart.Update().SafeFireAndForget();
    }

    public async Task OnOpenProductClicked(ProductJSDto productJsDto)
    {
        if (productJsDto.FeedProductId is null) return;
        var result = await _productsRepository.GetProductsByGimaIdAsync(_ecomContext.ActiveStore.Id.ToString(),
            [productJsDto.FeedProductId]);
        if (!result.IsSuccess) return;
        var product = result.Value.FirstOrDefault();
        if (product is null) return;
        var parameter = new ProductDetailsViewModel.Parameter(product, ProductDetailsViewModel.ForCase.Default);
        NavigateToProductDetailsCommand.Trigger(parameter);
    }
    
    public class Parameter
    {
        public string StreamUrl { get; set; }

        /// <summary>
        /// Parameterless constructor for JSON deserialization, after which StreamUrl is filled by
        /// its setter.
        /// </summary>
        [JsonConstructor]
        public Parameter()
        {
        }

        public Parameter(string applicationID, string streamId)
        {
            // On iOS and Android the URL gets an extra query flag, and other platforms get the
            // same address without it.
            StreamUrl = DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android
                ? $"https://app.shopstory.live/sdk/?wv=1&x-force-appid={applicationID}#/translation/{streamId}"
                : $"https://app.shopstory.live/sdk/?x-force-appid={applicationID}#/translation/{streamId}";
        }
    }

    /// <summary>
    /// Loading and ErrorLoaded are aliases with the values of InProgress and Error, so they compare
    /// equal to them.
    /// </summary>
    public enum VisualState { Default, InProgress, Error, Loading = InProgress, ErrorLoaded = Error }
}
