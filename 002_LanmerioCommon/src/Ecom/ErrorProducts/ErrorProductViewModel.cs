/*
 * Screen model that lists cart items which cannot be ordered and removes them from the cart. Items
 * arrive as ErrorProductViewModel entries through Parameter and are copied into the screen's own
 * list. OnDeleteClicked sets State to InProgress and removes each cart item whose GimaId equals a
 * listed Id, one awaited call at a time. It then resets State and triggers
 * CloseErrorProductsScreen, which OnCloseClicked triggers directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.Cart;

namespace Lanmerio.Common.Ecom.ErrorProducts;

public class ErrorProductViewModel
{
    public string Id { get; }
    public string Title { get; }
    public string ImageUrl { get; }

    public ErrorProductViewModel(string id, string title, string imageUrl)
    {
        Id = id;
        Title = title;
        ImageUrl = imageUrl;
    }
}

public class ErrorProductsViewModel : ScreenViewModel
{
    private Cart.Cart _cart;
    public string Title = "Товары недоступны для заказа";
    public string Subtitle = "Удалите их из корзины, чтобы оформить заказ";
    public string ButtonText = "Удалить товары";
    public List<ErrorProductViewModel> ErrorProductViewModels { get; } = new();
    public UICommand CloseErrorProductsScreen = new();

    public ErrorProductsViewModel(
        Parameter parameter,
        Cart.Cart cart)
    {
        _cart = cart;
        ErrorProductViewModels.AddRange(parameter.ErrorProductViewModels);
    }

    public class Parameter
    {
        public ErrorProductViewModel[] ErrorProductViewModels { get; }

        public Parameter(ErrorProductViewModel[] errorProductViewModels) =>
            ErrorProductViewModels = errorProductViewModels;
    }

    VisualState state;

    public VisualState State
    {
        get => state;
        // Notifies only on an actual change, so assigning the current state again raises nothing.
        set
        {
            if (state == value)
                return;

            state = value;
            RaisePropertyChanged();
        }
    }

    public enum VisualState
    {
        Default,
        InProgress,
    }

    public void OnCloseClicked()
    {
        CloseErrorProductsScreen.Trigger();
    }

    public async Task OnDeleteClicked()
    {
        State = VisualState.InProgress;
        // The matches are copied with ToList, so the loop walks a fixed snapshot while RemoveItem
        // changes the cart.
        var products = _cart.Items.Where(x => ErrorProductViewModels.Any(y => y.Id == x.GimaId)).ToList();

        // If a removal throws, State stays InProgress and the close command is not triggered.
        foreach (var product in products)
        {
            await _cart.RemoveItem(product);
        }

        State = VisualState.Default;
        CloseErrorProductsScreen.Trigger();
    }
}
