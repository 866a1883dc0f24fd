/*
 * Builds the display state of a product offer shown as a cart row, covering title, image,
 * favorites button, sale, cashback, stamps and badge texts. The constructor computes everything
 * once. Badge selection depends on the order in which candidates are added. The N+1 promotion text
 * and size are set only when that promotion leads the candidate list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.Extensions;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.Profile;

namespace Lanmerio.Common.Ecom.Cart.ViewModels;

public class CartItemUnavailableViewModel : BaseItemViewModel
{
    /// <summary>
    /// Caps the badges kept in the general branch; in the N+1 branch it marks the badge as small
    /// when a second badge is shown.
    /// </summary>
    const int BadgesLimit = 2;

    public string Title => ProductOffer.Name ?? string.Empty;
    public string ImageUrl { get; }

    private List<ProductBadge> visibleBadges = new List<ProductBadge>();
    public string Code => ProductOffer.Code ?? string.Empty;
    public string DeleteButtonText => "Удалить";

    public List<ProductBadge> VisibleBadges
    {
        get => visibleBadges;
        private set => SetAndRaise(ref visibleBadges, value);
    }

    public ProductOffer ProductOffer { get; }
    public FavoritesButtonViewModel FavoritesButtonViewModel { get; }

    /// <summary>
    /// A sale counts only when both a discount and an old price are present.
    /// </summary>
    public bool IsSaleActive => ProductOffer.Discount == null
        ? false
        : ProductOffer.OldPrice != null;

    public bool IsCashbackAvailable => ProductOffer.Cashback != null;

    /// <summary>
    /// True for a new product unless it has both an active sale and cashback.
    /// </summary>
    public bool IsNewProductBadgeVisible => ProductOffer.IsNew
        && (!IsSaleActive || !IsCashbackAvailable);

    public string DiscountPercentage => ProductOffer.Discount == null
        ? ""
        : $"-{ProductOffer.Discount.ValueInPercent}";

    /// <summary>
    /// With no cashback this yields just "%".
    /// </summary>
    public string CashbackAmount
        => (ProductOffer.Cashback?.Amount.ToString() ?? string.Empty) + "%";

    public bool IsDelayedCashback => ProductOffer.Cashback?.IsDelayed ?? false;

    private string stampsAmount;
    public string StampsAmount
    {
        get => stampsAmount;
        private set => SetAndRaise(ref stampsAmount, value);
    }

    public string NewProductText => "новинка";
    public bool IsNPlusOneBadgeSmall { get; }

    private string nPlusOneText;
    public string NPlusOneText
    {
        get => nPlusOneText;
        private set => SetAndRaise(ref nPlusOneText, value);
    }

    public CartItemUnavailableViewModel(
        ProductOffer model,
        IEcomImageLinkProvider imageLinkProvider,
        IAdminContext adminContext,
        Func<Product, FavoritesButtonViewModel> favoritesButtonViewModelFactory)
    {
        ImageUrl = imageLinkProvider.BuildLink(model.ImageId);
        this.ProductOffer = model;
        FavoritesButtonViewModel = favoritesButtonViewModelFactory.Invoke(ProductOffer.Map());

        var stampsQuantity = model.Collectible?.Stamps ?? 0;
        // For example, 3 stamps gives "+3 " followed by the declined noun and a trailing space.
        // With no collectible, the count is 0.
        StampsAmount = $"+{stampsQuantity} {stampsQuantity.DeclineNoun("марка", "марки", "марок")} ";

        // The add order sets priority: cashback, N+1, discount, new, stamps. Take keeps the
        // earliest ones.
        var candidateBadges = new List<ProductBadge>();
        if (model.Cashback != null)
            candidateBadges.Add(ProductBadge.Cashback);

        if (model.PlusOnePromotion != null)
            candidateBadges.Add(ProductBadge.NPlusOne);

        if (IsSaleActive)
            candidateBadges.Add(ProductBadge.Discount);

        if (model.IsNew)
            candidateBadges.Add(ProductBadge.NewProduct);

        // A null config anywhere in the chain counts as not showing stamps.
        if (adminContext.AppConfig?.StampsConfig?.ShowStampsToCurrentUser == true
            && stampsQuantity > 0)
            candidateBadges.Add(ProductBadge.Stamps);

        // N+1 comes first only when there is no cashback. Otherwise it is dropped, so cashback,
        // N+1 and discount show as cashback and discount.
        if (candidateBadges.FirstOrDefault() != ProductBadge.NPlusOne)
        {
            VisibleBadges = candidateBadges
                .Where(b => b != ProductBadge.NPlusOne)
                .Take(BadgesLimit)
                .ToList();
        }
        else
        {
            // Keeps only N+1 and, if present, the new badge. Discount and stamps are dropped here.
            VisibleBadges = candidateBadges
                .Where(b => b == ProductBadge.NPlusOne
                    || b == ProductBadge.NewProduct).ToList();

            IsNPlusOneBadgeSmall = VisibleBadges.Count == BadgesLimit;
            // With a promotion value of 2, this gives "3 по цене 2", or "3 за 2" when small. In
            // the other branch, the text and small flag keep their defaults.
            NPlusOneText = !IsNPlusOneBadgeSmall
                ? $"{model.PlusOnePromotion?.Value + 1} по цене {model.PlusOnePromotion?.Value}"
                : $"{model.PlusOnePromotion?.Value + 1} за {model.PlusOnePromotion?.Value}";
        }
    }
}
