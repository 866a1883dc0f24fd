/*
 * Summary of one order for the order list, carrying totals, status, delivery method, products and
 * pickup store details. Its only computed member, HasChanges, reports whether any product's
 * quantity differs from its initial quantity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.Profile.Orders.Enums;

namespace Lanmerio.Common.Profile.Orders.Models;

public class OrderListModel
{
    public int Id { get; set; }

    /// <summary>
    /// Номер заказа
    /// </summary>
    public string Number { get; set; }
    /// <summary>
    /// Дата создания
    /// </summary>
    public DateTime CreatedAt { get; set; }
    /// <summary>
    /// Дата доставки
    /// </summary>
    public DateTime DeliveryDate { get; set; }
    public decimal Price { get; set; }
    /// <summary>
    /// Reads Products on every call, so Products must be set first, since Any on a null list throws
    /// ArgumentNullException; an empty list gives false.
    /// </summary>
    public bool HasChanges => Products.Any(product => product.HasChanges);

    public decimal DeliveryPrice { get; set; }
        
    
    public CustomerStatus Status { get; set; }
    public bool AwaitingPayment { get; set; }
    public DeliveryMethod DeliveryMethod { get; set; }

    public int Qty { get; set; }
        
    public IList<ProductModel>  Products { get; set; }
    /// <summary>
    /// DeliveryAddress, PaymentUrl and StoreName start as empty strings rather than null, while
    /// StoreAddress, PickupPointDescription and DeliveryTime have no default and stay null until
    /// set.
    /// </summary>
    public string DeliveryAddress { get; set; } = string.Empty;
    public string PaymentUrl { get; set; } = string.Empty;

    public List<string> PickupPointImageUrls { get; set; }

    public bool? CollectOrder { get; set; }

    public string StoreName { get; set; } = string.Empty;

    public string StoreAddress { get; set; }

    public string PickupPointDescription { get; set; }
        
    public string DeliveryTime { get; set; }
}
