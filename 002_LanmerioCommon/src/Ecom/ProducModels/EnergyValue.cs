namespace Lanmerio.Common.Ecom.ProducModels;

/// <summary>
/// Nutrition facts of a product per 100 g.
/// </summary>
public class EnergyValue
{
    public double? Proteins { get; set; }
    public double? Fats { get; set; }
    public double? Carbs { get; set; }
    public double? Calories { get; set; }
}
