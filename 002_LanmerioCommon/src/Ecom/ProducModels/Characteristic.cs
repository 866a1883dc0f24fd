/*
 * A product characteristic: numeric id, title and text value.
 */
namespace Lanmerio.Common.Ecom.ProducModels;

public class Characteristic
{
    public int Id { get; set; }
    public string Title { get; set; }
    public string Value { get; set; }
}
