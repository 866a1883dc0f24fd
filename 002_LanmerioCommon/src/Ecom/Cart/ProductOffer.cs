/*
 * Holds one cart line: product identity, quantity, pricing, stock, promotions, tags and selected
 * modifications. Most properties are fixed at construction. Only Qty and Comment can be changed
 * from outside. One constructor fills every field and is also used to read an offer back from
 * JSON. The other builds an offer that carries only ids and modifications.
 */
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Products;
using System.Collections.Generic;

namespace Lanmerio.Common.Ecom.Cart;

using System.Collections.Generic;
using Lanmerio.Common.Extensions;
using Newtonsoft.Json;

public class ProductOffer
{
	public long? Id { get; }
	public long ProductId { get; }
	/// <summary>
	/// Settable, so the cart can change the quantity without rebuilding the offer. It is not
	/// checked against BasketStep or stock.
	/// </summary>
	public double Qty { get; set; }
	public double LastKnownStock { get; }
	/// <summary>
	/// There is no JSON name for this property, and the constructor fills it from the same value as
	/// LastKnownStock, so the two stay equal.
	/// </summary>
	public double RealStock { get;  }
	public List<CategoryCodeDto> CategoryCodes { get; }
	public string Name { get; }
	public double Price { get; }
	public double? OldPrice { get; }
	public bool IsSaleActive { get; }
	public double Weight { get; }
	public ProductUnitType UnitType { get; }
	public double BasketStep { get; }
	public Discount Discount { get; }
	public long? ImageId { get; }
	public string Code { get; }
	public string GimaId { get; }
	public bool IsAdult { get; }
	public bool IsNew { get; }
	public string Comment { get; set; }
	public Cashback Cashback { get; }

	public PlusOnePromotion PlusOnePromotion { get; }
	
	public List<Tag> Tags { get; }
	public CollectibleInfo Collectible { get;  private set; }

	public List<SelectedModification> SelectedModifications { get; }

	/// <summary>
	/// Recomputed on each read, so it follows changes made to the list after construction.
	/// </summary>
	public bool ContainsModifications => SelectedModifications.IsNotNullOrEmpty();

	/// <summary>
	/// Also the constructor a stored cart is read back through; the renamed parameters carry the
	/// names of the properties they fill.
	/// </summary>
	[JsonConstructor]
	public ProductOffer([JsonProperty("Id")] long? offerId, long productId, double qty, string name, double price, double? oldPrice, [JsonProperty("IsSaleActive")] bool saleActive,
		Discount discount, double weight, long? imageId, [JsonProperty("LastKnownStock")] double balanceQty, List<CategoryCodeDto> categoryCodes,
		ProductUnitType unitType, double basketStep, string code, string gimaId, bool isAdult, bool isNew,
		[JsonProperty("SelectedModifications")] List<SelectedModification> modifications, Cashback cashback, CollectibleInfo collectible,
		PlusOnePromotion plusOnePromotion, string comment = null, List<Tag> tags = null)
	{
		Id = offerId;
		ProductId = productId;
		Qty = qty;
		Name = name;
		Price = price;
		OldPrice = oldPrice;
		IsSaleActive = saleActive;
		Discount = discount;
		Weight = weight;
		ImageId = imageId;
		LastKnownStock = balanceQty;
		// Both stock values come from balanceQty, so a stored offer reads back with RealStock
		// equal to the stored LastKnownStock.
		RealStock = balanceQty;
		CategoryCodes = categoryCodes;
		UnitType = unitType;
		BasketStep = basketStep;
		Code = code;
		GimaId = gimaId;
		IsAdult = isAdult;
		IsNew = isNew;
		SelectedModifications = modifications;
		Cashback = cashback;
		Collectible = collectible;
		PlusOnePromotion = plusOnePromotion;
		Comment = comment;
		// Tags and Comment default to null when they are omitted, so callers must allow for a null
		// Tags list.
		Tags = tags;
	}

	/// <summary>
	/// A shadow offer: only the ids and the selected modifications are stored, every other
	/// property keeps its default.
	/// </summary>
	public ProductOffer(long? id, long productId, List<SelectedModification> selectedModifications)
	{
		Id = id;
		ProductId = productId;
		SelectedModifications = selectedModifications;
	}
}
