using System.Collections.Generic;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.Profile.Orders.Models;

/// <summary>
/// The store an order is picked up from.
/// </summary>
public class ShopInfoModel
{
    public string Name { get; set; }

    public string Address { get; set; }

    /// <summary>
    /// Описание места самовывоза
    /// </summary>
        
    public string PickupDescription { get; set; }

    /// <summary>
    /// Фото для автосамовывоза
    /// </summary>
    public List<string> PickupPhotoUrls { get; set; }

    /// <summary>
    /// Для автосамовывоза, false - для карщика самовывоза, true - у машины
    /// </summary>
    public bool? CollectOrder { get; set; }
}
