/*
 * Applies quantities typed by the user to the cart for one product item. OnQtyEnteredManually
 * stores the handler's interpretation of the raw input on the view model while the user types.
 * OnChangeQtyDoneButtonClick then normalises that input and writes it to the cart. Both methods
 * look up the cart entry with cart.GetFirst for the item's offer.
 */
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.Cart.Managers;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;

namespace Lanmerio.Common.Ecom;

public class ShowQtyDialog(
    ManualQtyHandler manualQtyHandler,
    Cart.Cart cart)
    : IShowQtyDialog
{
    public void OnQtyEnteredManually(ProductItemViewModel itemViewModel, string newQtyWithAlias)
    {
        var productOffer = cart.GetFirst(itemViewModel.ProductOffer);
        itemViewModel.ManualInputQty = manualQtyHandler.OnQtyEnteredManually(productOffer, itemViewModel, newQtyWithAlias);
    }

    public async Task OnChangeQtyDoneButtonClick(ProductItemViewModel cartItemViewModel)
    {
        var productOffer = cart.GetFirst(cartItemViewModel.ProductOffer);
        var newQty = manualQtyHandler.NormalizeQtyIfNeeded(cartItemViewModel, productOffer);
        // Quantities within 0.0001 count as equal, which absorbs floating-point noise. For
        // example, 1.5 against 1.50001 makes no cart call.
        if (Math.Abs(newQty - productOffer.Qty) < 0.0001)
        {
            // the user hasn't changed qty anyway, no need to update
            cartItemViewModel.ManualInputQty = cartItemViewModel.ItemsInCartCount.ToString();
            return;
        }

        // A quantity of zero removes the item from the cart.
        if (Math.Abs(newQty) < 0.0001)
        {
            await cart.RemoveItem(productOffer);
        }

        // The offer's BasketStep is passed along with the new quantity.
        await cart.ChangeItemQty(productOffer, newQty,cartItemViewModel.ProductOffer.BasketStep);
        // The field is reset to the cart count so it shows what the cart now holds.
        cartItemViewModel.ManualInputQty = cartItemViewModel.ItemsInCartCount.ToString();
    }
}
