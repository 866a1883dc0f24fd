/*
 * Item for one product offer that needs replacing. Id and Name are read live from the wrapped
 * offer, ImageUrl is set once when the item is built, and Recommendations holds the ready product
 * view models that the replacement screen shows.
 */
using System;
using System.Collections.Generic;
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;

namespace Lanmerio.Common.Ecom.Cart.ViewModels;

public sealed class ProductReplacementItemViewModel : BaseItemViewModel
{
    private readonly ProductOffer _offer;

    private string _imageUrl;

    public long? Id => _offer.Id;

    public string Name => _offer.Name;
    public string ImageUrl {
        get { return _imageUrl; }
        private set
        {
            // Skips the change notification when the URL text is unchanged.
            if (string.Equals(_imageUrl, value, StringComparison.Ordinal)) return;

            _imageUrl = value;
            RaisePropertyChanged();
        }
    }

    public string Subheader => "Похожие товары";

    public IReadOnlyList<ProductItemViewModel> Recommendations { get; }

    public ProductReplacementItemViewModel(ProductOffer offer, IReadOnlyList<ProductItemViewModel> recommendations, string imageUrl)
    {
        _offer = offer;
        Recommendations = recommendations;
        ImageUrl = imageUrl;
    }
}
