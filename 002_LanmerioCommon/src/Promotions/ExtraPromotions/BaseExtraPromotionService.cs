/*
 * Picks at most one extra promotion popup for a screen that has just started and hands it to a
 * subclass to show. The started view model is mapped to a promotion location, plus a category id
 * for category screens. The admin context's promotion list is then filtered by that location, the
 * current UTC date window and whether the promotion was already shown, and the first match goes to
 * OpenPopup. The home screen is skipped on the normal start path and counts only through
 * OpenPromotionDirectly, and only once per navigation context, because resolving its location sets
 * a shared flag.
 */
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.AdminTool.Enums;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Home;
using Lanmerio.Common.LoyaltyProgram;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.Profile.Stores;
using System;
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Ecom.Products.ViewModels;

namespace Lanmerio.Common.Promotions.ExtraPromotions;

public abstract class BaseExtraPromotionService : IViewModelStateObserver, IExtraPromotionService
{
    private readonly IAdminContext _adminContext;
    private readonly IEcomContext _ecomContext;
    private readonly INavigationContext _navigationContext;

    protected BaseExtraPromotionService(IAdminContext adminContext, IEcomContext ecomContext, INavigationContext navigationContext)
    {
        _adminContext = adminContext;
        _ecomContext = ecomContext;
        _navigationContext = navigationContext;
    }

    public void OpenPromotionDirectly(ScreenViewModel vm)
    {
        OpenNeededPromotion(vm);
    }

    /// <summary>
    /// Home is left to OpenPromotionDirectly; on this path it would yield a location only the first
    /// time anyway.
    /// </summary>
    public void OnViewModelStarted(ScreenViewModel vm)
    {
        if (vm is HomeViewModel)
        {
            return;
        }

        OpenNeededPromotion(vm);
    }

    /// <summary>
    /// Returns null when the screen has no location or nothing matches; calling it for the home
    /// screen uses up the one-time start flag even if no promotion is found.
    /// </summary>
    public ExtraPromotion? GetPromotionsFor(ScreenViewModel vm)
    {
        var (location, locationId) = GetViewModelLocation(vm);

        if (location is null)
        {
            return null;
        }

        var extraPromotions = _adminContext.ExtraPromotions();

        if (!extraPromotions.IsNullOrEmpty())
        {
            var neededPromotion = GetExtraPromotion(extraPromotions, location.Value, locationId);
            if (neededPromotion is not null)
            {
                return neededPromotion;
            }
        }

        return null;
    }

    private void OpenNeededPromotion(ScreenViewModel vm)
    {
        var neededPromotion = GetPromotionsFor(vm);
        if (neededPromotion is not null)
        {
            OpenPopup(neededPromotion);
        }
    }

    protected abstract void OpenPopup(ExtraPromotion extraPromotion);

    private (ExtraPromotionLocation? from, object? locationId) GetViewModelLocation(ScreenViewModel vm)
    {
        // The flag is set before any promotion is looked up, so a second home start maps to no
        // location and falls through to default.
        if (vm is HomeViewModel && !_navigationContext.IsStartForExtraOnboardingsShowed)
        {
            _navigationContext.IsStartForExtraOnboardingsShowed = true;
            return (ExtraPromotionLocation.OnStart, null);
        }

        if (vm is CartScreenViewModel)
        {
            return (ExtraPromotionLocation.OnCart, null);
        }

        if (vm is CategoryViewModel categoryViewModel)
        {
            return GetCategoryLocation(categoryViewModel);
        }

        if (vm is LoyaltyTabViewModel)
        {
            return (ExtraPromotionLocation.OnCashback, null);
        }

        if (vm is StoresViewModel)
        {
            return (ExtraPromotionLocation.OnStores, null);
        } 
            
        // default is (null, null), which GetPromotionsFor treats as no location.
        return default;
    }

    private (ExtraPromotionLocation? from, object? locationId) GetCategoryLocation(CategoryViewModel categoryViewModel)
    {
        // An adult category gets a location only once the age gate was answered Yes; otherwise no
        // promotion shows there.
        if (categoryViewModel.IsAdult && _ecomContext.AgeGateAgreement != AgreeState.Yes)
        {
            return default;
        }

        return (ExtraPromotionLocation.OnCategory, categoryViewModel.CategoryId);
    }

    private ExtraPromotion? GetExtraPromotion(List<ExtraPromotion> extraPromotions, ExtraPromotionLocation from, object? locationId)
    {
        var promos = extraPromotions.Where(c =>
            c.Location == from &&
            DateTime.UtcNow.IsDateIntersected(c.BeginsOn, c.EndsOn) &&
            !_adminContext.IsShowedExtraPromotion(c.Id));

        // The id is matched against LocationId by parsing its text as a long: id 15 matches
        // LocationId 15. A non-numeric id returns null rather than falling back to any promotion
        // of the location.
        if (locationId is not null)
        {
            if (long.TryParse(locationId.ToString(), out var id))
            {
                return promos
                    .FirstOrDefault(c => c.LocationId == id);
            }

            return null;
        }

        // Without an id, the first filtered promotion in list order wins.
        return promos.FirstOrDefault();
    }
}
