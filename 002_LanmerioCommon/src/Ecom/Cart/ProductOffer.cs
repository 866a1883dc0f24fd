using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Products;
using System.Collections.Generic;

namespace Lanmerio.Common.Ecom.Cart;

using System.Collections.Generic;
using Extensions;

/// <summary>
/// One product line in the cart with its price, stock and promotion data.
/// </summary>
public class ProductOffer
{
	public long? Id { get; }
	public long ProductId { get; }
	public double Qty { get; set; }
	public double LastKnownStock { get; }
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
	/// True only when the list is neither null nor empty.
	/// </summary>
	public bool ContainsModifications => SelectedModifications.IsNotNullOrEmpty();

	/// <summary>
	/// Only the selected modifications are stored; id and productId are ignored, so every other
	/// property keeps its default.
	/// </summary>
	public ProductOffer(long? id, long productId, List<SelectedModification> selectedModifications)
	{
		SelectedModifications = selectedModifications;
	}
}
