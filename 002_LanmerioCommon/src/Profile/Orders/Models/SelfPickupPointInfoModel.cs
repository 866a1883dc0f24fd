/*
 * Pickup point info for an order: a description, an optional image id and the cell number.
 */
namespace Lanmerio.Common.Profile.Orders.Models;

public class SelfPickupPointInfoModel
{
    public string Description { get; set; }
    public int? ImageId { get; set; }
    /// <summary>
    /// Номер ячейки
    /// </summary>
    public int Position { get; set; }
}
