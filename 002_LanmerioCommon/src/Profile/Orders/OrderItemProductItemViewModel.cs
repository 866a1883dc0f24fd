/*
 * Picks an image id for an ordered product once, at construction, and turns it into a link on
 * every read of ImagePath, giving an empty string when the provider returns null.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Profile.Orders.Models;

namespace Lanmerio.Common.Profile.Orders;

public class OrderItemProductItemViewModel : BaseItemViewModel
{
    private readonly string? _imageId;
    private readonly IEcomImageLinkProvider _ecomImageLinkProvider;

    public OrderItemProductItemViewModel(ProductModel product, IEcomImageLinkProvider ecomImageLinkProvider)
    {
        _ecomImageLinkProvider = ecomImageLinkProvider;
        // The first selected modification with a non-empty preview id wins; otherwise the
        // product's own ImageId is used, which may also be null.
        _imageId = product.SelectedModifications.FirstOrDefault(c => !String.IsNullOrEmpty(c.Value?.PreviewImageId))
                       ?.Value?.PreviewImageId ??
                   product.ImageId?.ToString();
    }

    public string ImagePath => _ecomImageLinkProvider.BuildLink(_imageId) ?? string.Empty;
}
