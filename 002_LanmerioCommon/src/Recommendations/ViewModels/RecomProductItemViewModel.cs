/*
 * Product card view model for recommendation blocks that behaves like ProductItemViewModel but
 * also keeps the id of the block it belongs to. Every constructor dependency except blockId goes
 * straight to the base class. Adding one item to the cart defers to the base implementation, and
 * only when that reports success does it send a RocketRetail recommendation-added-to-basket event
 * with the product and block id, tying the addition to the block.
 */
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Managers.Dialogs;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Authorization.Managers;
using Lanmerio.Common.Profile;
using Lanmerio.Common.Profile.WaitList;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lanmerio.Common.Recommendations.ViewModels;

/// <inheritdoc />
public class RecomProductItemViewModel : ProductItemViewModel
{
    /// <summary>
    /// Блок
    /// </summary>
    public string BlockId { get; }

    /// <inheritdoc />
    public RecomProductItemViewModel(
        Product product,
        Cart cart,
        IAdminContext adminContext,
        IEcomImageLinkProvider ecomImageLinkProvider,
        ICollection<IDisposable> closeDisposable,
        CheckProductUseCase checkUseCase,
        IModificationsDialogService modificationsDialogService,
        string blockId,
        IUserContext userContext,
        ILoginManager loginManager,
        Func<Product, FavoritesButtonViewModel> favoritesButtonViewModelFactory,
        Func<Product, SubscribeProductButtonViewModel> waitListButtonViewModelFactory,
        IEcomTracker ecomTracker,
        IEcomContext ecomContext,
        IShowQtyDialog showQtyDialog) : base(product, cart, adminContext, ecomImageLinkProvider, closeDisposable, checkUseCase, modificationsDialogService,
        userContext, loginManager, favoritesButtonViewModelFactory, waitListButtonViewModelFactory, ecomTracker, ecomContext, showQtyDialog)
    {
        BlockId = blockId;
    }

    /// <inheritdoc />
    protected override async Task<bool> AddOneItemToCartAsync()
    {
        var added = await base.AddOneItemToCartAsync();
        // A false result sends no event, and the base result is returned unchanged either way.
        if (added)
            AppAnalytics.RocketRetail.RecommendationAddedToBasket(Product, BlockId);
        return added;
    }
}
