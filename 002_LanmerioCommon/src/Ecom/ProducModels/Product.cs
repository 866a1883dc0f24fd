using System.Collections.Generic;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Ecom.Reviews.Model;
using Description = Lanmerio.Common.Profile.Description;

namespace Lanmerio.Common.Ecom.ProducModels;

/// <summary>
/// A catalogue product of the active store as the app shows it; filled by Products.Mapper from
/// ProductDto.
/// </summary>
public class Product
{
    public long Id { get; set; }
    public string ProductId { get; set; }
    public string Code { get; set; }
    public string Title { get; set; }
    public string Name { get; set; }
    public List<CategoryCodeDto> CategoryCodes { get; set; }
    public string VendorCode { get; set; }
    public Price Price { get; set; }
    public Price OldPrice { get; set; }
    public Stock Stock { get; set; }
    public bool? IsActive { get; set; }
    public bool IsAdult { get; set; }
    public bool IsNew { get; set; }
    public bool IsSaleActive { get; set; }
    public double Weight { get; set; }
    public Image Image { get; set; }
    public List<int> Media { get; set; }
    public Description Description { get; set; }
    public List<Characteristic> Characteristics { get; set; }
    public BrandDto Brand { get; set; }
    public string GimaId { get; set; }
    public double BasketStep { get; set; }
    public Discount Discount { get; set; }
    public CollectibleInfo Collectible { get; set; }
    public Cashback Cashback { get; set; }
    public EnergyValue EnergyValue { get; set; }
    public List<ProductModification> Modifications { get; set; }
    public string RegionalCategory { get; set; }
    public PlusOnePromotion PlusOnePromotion { get; set; }
    public List<GluingProperty> Gluings { get; set; }
    public Rate Rate { get; set; }
    public bool? ReviewingIsAllowed { get; set; }
    public bool InWaitList { get; set; }

    /// <summary>
    /// A product is in stock when the store holds a positive quantity of it.
    /// </summary>
    public bool InStock => (Stock?.Qty ?? 0) > 0;

    /// <summary>
    /// The gima id as a number; 0 when it is not one.
    /// </summary>
    public int GimaIdInt => int.TryParse(GimaId, out var gimaId) ? gimaId : 0;
}
