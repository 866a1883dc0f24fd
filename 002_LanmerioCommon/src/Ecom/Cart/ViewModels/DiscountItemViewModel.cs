/*
 * Immutable pair of a discount title and its already-formatted amount text, both set only in the
 * constructor.
 */
namespace Lanmerio.Common.Ecom.Cart.ViewModels;

public class DiscountItemViewModel
{
    public DiscountItemViewModel(string title, string amount) 
    {
        Title = title;
        Amount = amount;
    }

    public string Title { get; private set; }

    public string Amount { get; private set; }
}
