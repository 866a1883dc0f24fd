/*
 * Fills the product details screen from a loaded Product and lets the user add it to the cart.
 * InitProductAsync keeps the product in _product, which AddOneItemToCartAsync later reads. It sets
 * the bound texts and flags first, then builds the badges through SetupBadges, which reads
 * IsSaleActive and so must run after the sale fields. It raises change events for the computed
 * properties, starts the recommendations and awaits the reviews last. AddOneItemToCartAsync adds
 * only when every modification is chosen and the check use case allows it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.Extensions;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Products.Modifications;
using Lanmerio.Common.Ecom.Reviews.Model;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;

namespace Lanmerio.Common.Ecom.Products.ViewModels;

/// <summary>
/// Fills the screen from a loaded product and puts it in the cart.
/// </summary>
public sealed partial class ProductDetailsViewModel
{
    /// <summary>
    /// Shows the product: texts, prices and badges, stock here and in other shops, description and
    /// characteristics, modifications and variants, then loads its reviews and recommendations.
    /// </summary>
    private async Task InitProductAsync(Product product)
    {
        // _product is the product that AddOneItemToCartAsync later adds. Choices made for a
        // previously shown product are cleared so they don't carry over.
        _product = product;
        _selectedModifications.Clear();

        Title = product.Title ?? product.Name;
        // A null Media list gives no images, and ids for which the provider returns a null or
        // empty link are dropped.
        ImageUrls = (product.Media ?? new List<int>())
            .Select(id => _ecomImageLinkProvider.BuildLink(id))
            .Where(url => !string.IsNullOrEmpty(url))
            .ToList();

        // With no Price the unit falls back to Unit, so the info button stays hidden and the price
        // shows as zero.
        var unitType = product.Price?.UnitType ?? ProductUnitType.Unit;
        // C2 formats the value with the current culture's currency and two decimals.
        // Price.Currency is not used here.
        Price = $"{product.Price?.Value ?? 0:C2}";
        UnitTypeText = "Цена за " + unitType.ToPerUnitString();
        UnitTypeInfoButtonVisible = unitType != ProductUnitType.Unit;

        // A sale needs both a discount and an old price.
        IsSaleActive = product.IsSaleActive && product.Discount != null;
        // IsSaleActive implies that Discount is not null, which the discount fields below rely on.
        // A null OldPrice prints as empty text inside the interpolation.
        OldPrice = IsSaleActive ? $"{product.OldPrice?.Value:C2}" : string.Empty;
        DiscountValue = IsSaleActive ? $"-{product.Discount.ValueInPercent}%" : string.Empty;
        DiscountEndDate = IsSaleActive ? $"до {product.Discount.EndDate:dd.MM}" : string.Empty;
        IsLoyaltyProgramDiscount = IsSaleActive && product.Discount.IsLoyaltyProgramDiscount;

        CashbackAmount = ProductExtensions.GetFormattedText(product.Cashback);
        IsDelayedCashback = product.Cashback?.IsDelayed == true;
        // With no Collectible data this shows "+0".
        StampsAmount = $"+{product.Collectible?.Stamps ?? 0}";
        // Must follow the sale fields, because SetupBadges reads IsSaleActive.
        SetupBadges(product);

        ProductInStock = product.InStock;
        AddToCardButtonVisible = product.InStock;
        IsNotAvaliableInCurrentShopVisible = !product.InStock;
        // The fraction flag is computed from the stock quantity, and a null stock text becomes an
        // empty string.
        StockInfo = ProductsConverter.GetStockInfo(product, IsNeedToShowFractionPartOnStock(product.Stock?.Qty)) ?? string.Empty;
        CurrentStoreAddress = _ecomContext.ActiveStore?.Address ?? string.Empty;

        var shops = product.Stock?.Shops ?? new List<AvailableShop>();
        // Writes QtyText into the AvailableShop objects held by product.Stock itself.
        shops.ForEach(shop => shop.QtyText = FromShopToQty(shop));
        AvailableShops = shops;
        // The other-shops block appears only when the product is out of stock in this shop and at
        // least one other shop has it. The count picks its noun form through DeclineNoun.
        IsBlockShopsAvailable = !product.InStock && shops.Count > 0;
        AvailableShopsForPickup = IsBlockShopsAvailable
            ? $"Есть в {shops.Count} {GrammarHelper.DeclineNoun(shops.Count, "магазине", "магазинах", "магазинах")}"
            : string.Empty;

        // Adds up every cart line with this product's id. For example, lines with Qty 1 and 2 give
        // 3.
        ItemsInCartCount = _cart.Items.Where(i => i.Id == product.Id).Sum(i => i.Qty);

        Description = product.Description?.Content ?? string.Empty;
        DescriptionVisible = !string.IsNullOrWhiteSpace(Description);

        AllCharacteristics = (product.Characteristics ?? new List<Characteristic>())
            .Select(c => new CharacteristicItemViewModel(c))
            .ToList();
        // Shows only the first CharacteristicsLimit items. The "see all" button appears only when
        // there are more.
        Characteristics.ReplaceRange(AllCharacteristics.TakeSafe(CharacteristicsLimit));
        AllCharacteristicsButtonVisible = AllCharacteristics.Count > CharacteristicsLimit;
        AllCharacteristicsString = "Смотреть все";

        Modifications.ReplaceRange(
            (product.Modifications ?? new List<ProductModification>()).Select(m => _viewModelFactory(m, CloseDisposable)));
        // A null Gluings list gives no variant rows.
        GluingRows.ReplaceRange(ArrangeGluings(product.Gluings ?? new List<GluingProperty>()));

        BrandName = product.Brand?.Name ?? string.Empty;
        // Takes the name of the last category code.
        Category = product.CategoryCodes?.LastOrDefault()?.Name ?? string.Empty;
        IsShowAdultSnack = product.IsAdult;
        IsBadHabitSnack = product.IsAdult;

        Rate = product.Rate;
        ReviewingIsAllowed = product.ReviewingIsAllowed ?? false;

        FavoritesButtonViewModel = _favoritesButtonViewModelFactory(product);
        WaitListButtonViewModel = _waitListButtonViewModelFactory(product);

        // These properties are computed from the fields set above, so the view is told to read
        // them again.
        RaisePropertyChanged(nameof(CanAddToCart));
        RaisePropertyChanged(nameof(IsAddToCartButtonHighlighted));
        RaisePropertyChanged(nameof(ShouldDisplayStamps));
        RaisePropertyChanged(nameof(ShouldDisplayStampsInformer));

        SetupRecommendations(product);

        // Reviews are loaded last, after the screen is filled. A failed request shows an empty
        // list instead of throwing.
        var reviews = await _productsRepository.GetProductReviewsAsync(product.Code, product.GimaId);
        Reviews = new ObservableRangeCollection<Review>(reviews.IsSuccess ? reviews.Value : new List<Review>());
    }

    /// <summary>
    /// Badges in the order cashback, discount, new, stamps, at most BadgesLimit of them; an N+1
    /// promotion shows alone or with the new-product badge.
    /// </summary>
    private void SetupBadges(Product product)
    {
        // The badges are collected in the order cashback, N+1, discount, new, stamps. Both
        // branches below filter this list.
        var badges = new List<ProductBadge>();
        if (product.Cashback != null)
            badges.Add(ProductBadge.Cashback);
        if (product.PlusOnePromotion != null)
            badges.Add(ProductBadge.NPlusOne);
        if (IsSaleActive)
            badges.Add(ProductBadge.Discount);
        if (product.IsNew)
            badges.Add(ProductBadge.NewProduct);
        if (ShouldDisplayStamps)
            badges.Add(ProductBadge.Stamps);

        // N+1 comes first only when there is no cashback. Otherwise it is dropped: cashback, N+1
        // and discount show cashback and discount.
        if (badges.FirstOrDefault() is not ProductBadge.NPlusOne)
        {
            VisibleBadges = badges.Where(b => b is not ProductBadge.NPlusOne).Take(BadgesLimit).ToList();
            return;
        }

        // The N+1 branch keeps only N+1 and the new-product badge. When they fill BadgesLimit, the
        // short text is used. For example, value 2 gives "3 за 2", or "3 по цене 2" when the badge
        // is not small.
        VisibleBadges = badges.Where(b => b is ProductBadge.NPlusOne or ProductBadge.NewProduct).ToList();
        IsNPlusOneBadgeSmall = VisibleBadges.Count == BadgesLimit;
        var value = product.PlusOnePromotion.Value;
        NPlusOneText = IsNPlusOneBadgeSmall ? $"{value + 1} за {value}" : $"{value + 1} по цене {value}";
    }

    /// <summary>
    /// Puts one basket step of the product in the cart. With modifications not all chosen it shows
    /// the warning instead; the use case may stop it for the receiving method.
    /// </summary>
    private async Task AddOneItemToCartAsync()
    {
        // Shows the warning and adds nothing until every modification has a value.
        if (!IsAllModificationsSeleted)
        {
            IsWarningVisible = true;
            return;
        }

        // ProductOffer is read once, so the offer that was checked is the one added.
        var offer = ProductOffer;
        if (!await _checkUseCase.CanAdd(_product, offer))
            return;

        // Each add puts one BasketStep, not one unit.
        offer.Qty = _product.BasketStep;
        OnChangeQtySetVisible();
        await _cart.AddItem(offer);
    }
}
