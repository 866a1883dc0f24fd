/*
 * Full details of one order: status, prices, shop and delivery data, points used, payment state
 * and pickup cell info, plus whether it may be cancelled.
 */
using System;
using Lanmerio.Common.Profile.Orders.Enums;

namespace Lanmerio.Common.Profile.Orders.Models;

public class OrderModel
{

    public DateTime CreatedAt { get; set; }
    public int Id { get; set; }
    public string Number { get; set; }
    public CustomerStatus Status { get; set; }
    public bool IsAdult { get; set; }
    public decimal Price { get; set; }
    public decimal DeliveryPrice { get; set; }
    /// <summary>
    /// Nullable, unlike Price and DeliveryPrice, so a missing products-only total stays null rather
    /// than 0.
    /// </summary>
    public decimal? ProductsOnlyPrice { get; set; }
    public ShopInfoModel Shop { get; set; }
    public DeliveryInfoModel Delivery { get; set; }
    public int UsedPoints { get; set; }
    public PaymentMethod PaymentMethod { get; set; }
    public bool AwaitingPayment { get; set; }
    public string PaymentUrl { get; set; } = string.Empty;
    public SelfPickupPointInfoModel SelfPickupPointInfo { get; set; }
    public bool IsCancellationPossible { get; set; }
}
