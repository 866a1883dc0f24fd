/*
 * Keeps a heart toggle in step with whether one product is in a shared favorites list. The
 * constructor subscribes to the list's refresh event and reads the current state. A click adds or
 * removes the product and then reads the state back, so ProductInFavorites always reflects the
 * list rather than the click.
 */
using System;
using System.Reactive.Linq;
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.PersonalCabinet.Authorization.Managers;

namespace Lanmerio.Common.Profile;

public class FavoritesButtonViewModel : BaseItemViewModel
{
    private Favorites _favorites;
    private Product _product;
    private bool _productInFavorites;

    public FavoritesButtonViewModel(
        Product product,
        Favorites favorites,
        ILoginManager loginManager
    )
    {
        _favorites = favorites;
        _product = product;

        // Re-reads membership whenever the favorites list raises UpdateAllHeartsStates; adding the
        // subscription to Disposables ties its lifetime to that collection.
        Observable
            .FromEvent(h => _favorites.UpdateAllHeartsStates += h, h => _favorites.UpdateAllHeartsStates -= h)
            .Subscribe(_ => OnHeartStateChanged())
            .AddTo(Disposables);
        
        IsProductInFavorites();
    }

    private void OnHeartStateChanged()
    {
        IsProductInFavorites();
    }

    public bool ProductInFavorites
    {
        get => _productInFavorites;
        set
        {
            if (_productInFavorites == value)
            {
                return;
            }

            _productInFavorites = value;
            RaisePropertyChanged(nameof(ProductInFavorites));
        }
    }

    public void OnHeartClicked()
    {
        if (ProductInFavorites)
        {
            _favorites.Remove(_product);
        }
        else
        {
            _favorites.Add(_product);
        }
        
        IsProductInFavorites();
    }

    private void IsProductInFavorites()
    {
        ProductInFavorites = _favorites.IsProductInFavorites(_product);
        
        // Raises the notice again even when the setter returned early on an unchanged value, so
        // bindings refresh after every check.
        RaisePropertyChanged(nameof(ProductInFavorites));
    }
}
