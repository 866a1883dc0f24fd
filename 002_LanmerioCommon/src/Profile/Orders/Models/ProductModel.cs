/*
 * One product line of an order, with current and initial price and quantity, and a weight
 * calculation.
 */
using System;
using System.Collections.Generic;
using Lanmerio.Common.Ecom.ProducModels;

namespace Lanmerio.Common.Profile.Orders.Models;

public class ProductModel
{
    public List<SelectedModification> SelectedModifications { get; set; } = new List<SelectedModification>();
    public int? ImageId { get; set; }
    public string Name { get; set; }
    public decimal Price { get; set; }
    public decimal PriceInit { get; set; }
    /// <summary>
    /// Compares the doubles with a 0.001 tolerance: Qty 2 against QtyInit 2.0004 counts as
    /// unchanged, while 2 against 1.5 counts as changed.
    /// </summary>
    public bool HasChanges => Math.Abs(Qty - QtyInit) > 0.001;
    /// <summary>
    /// Количество
    /// </summary>
    public double Qty { get; set; }
    public double QtyInit { get; set; }
    public double Weight { get; set; }
    public bool ProductTypeIsPerKilo { get; set; }

    public string Code { get; set; }
    public int ItemId { get; set; }
    public int? SourceItemId { get; set; }
    public int? DestItemId { get; set; }

    /// <summary>
    /// Расчет веса для одного товара
    /// </summary>
    public double CalculateWeight()
    {
        // For per-kilo goods Qty already holds the weight, so Weight is ignored; otherwise Weight
        // 0.25 with Qty 4 gives 1.0.
        if (ProductTypeIsPerKilo)
            return Qty;  
        
        return Weight * Qty;
    }
}
