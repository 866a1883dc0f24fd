/*
 * Drives the wait-list toggle button for one product. The constructor seeds ProductInWaitList from
 * the product's own flag and then follows the shared WaitListProducts through its
 * UpdateProductState event. A click either asks for confirmation and removes the product, or adds
 * it along with the current ShowPopup callback. The displayed state is not changed by the click
 * itself; it is refreshed when the event fires and WaitListProducts is queried again.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Managers.Dialogs;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Lanmerio.Common.Profile.WaitList;

public class SubscribeProductButtonViewModel : BaseItemViewModel
{
    private readonly WaitListProducts _waitListProducts;
    private readonly IWaitListDialogService _waitListDialogService;
    private readonly Product _product;

    private Action _showPopup;
    private bool _productInWaitList;

    public static string ToWaitListText => "В лист ожидания";

    public static string UnsubscribeText => "Отписаться";

    public SubscribeProductButtonViewModel(Product product, WaitListProducts waitListProducts,
        IWaitListDialogService waitListDialogService)
    {
        _waitListProducts = waitListProducts;
        _waitListDialogService = waitListDialogService;
        _product = product;
        ProductInWaitList = product.InWaitList;
        // Wraps the UpdateProductState event as an observable so the handler is detached when
        // Disposables is disposed, instead of keeping this item alive from the shared singleton.
        Observable.FromEvent<Product>(h => _waitListProducts.UpdateProductState += h,
                h => _waitListProducts.UpdateProductState -= h)
            .Subscribe(IsProductInWaitList).AddTo(Disposables);
    }

    public Action ShowPopup
    {
        get => _showPopup;
        set
        {
            if (Equals(_showPopup, value))
                return;
            _showPopup = value;
            RaisePropertyChanged();
        }
    }

    public bool ProductInWaitList
    {
        get => _productInWaitList;
        set
        {
            if (_productInWaitList == value)
                return;
            _productInWaitList = value;
            RaisePropertyChanged();
        }
    }

    public async void OnButtonClicked()
    {
        if (ProductInWaitList)
        {
            var result = await _waitListDialogService.ShowUnsubscribeDialogAsync();

            if (result == Common.AgreeState.Yes)
            {
                _waitListProducts.Remove(_product);
            }
        }
        else
        {
            _waitListProducts.Add(_product, ShowPopup);
        }
    }

    /// <summary>
    /// Runs on each UpdateProductState event. A null product counts as a change to every item, so
    /// all buttons re-query. A product with a different GimaId is ignored, so only the matching
    /// button updates.
    /// </summary>
    private void IsProductInWaitList(Product product)
    {
        if (product is not null && product.GimaId != _product.GimaId)
        {
            return;
        }
        
        ProductInWaitList = _waitListProducts.IsProductInWaitList(_product);
    }
}
