/*
 * Shows one extra promotion popup and turns a tap on it into navigation to the screen the
 * promotion points at. Starting the screen records the promotion as shown in the admin context.
 * Close and OpenPromo log an analytics event and push into subjects. The open path runs a
 * debounced task that resolves the target, emits the close signal, and navigates only if a target
 * was found. Category targets are looked up asynchronously in the category repository; the other
 * targets are fixed screens or a store id parsed from the transition code.
 */
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.AdminTool.Enums;
using static Lanmerio.Common.Analytics.AppAnalytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.Profile;
using Lanmerio.Common.Profile.Stores;
using CSharpFunctionalExtensions;
using Microsoft.AppCenter.Analytics;
using System;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Unit = System.Reactive.Unit;

namespace Lanmerio.Common.Promotions.ExtraPromotions;

public class ExtraPromotionViewModel : ScreenViewModel
{
    private readonly ExtraPromotion _extraPromotion;

    private readonly IAdminContext _adminContext;
    private readonly IDataBroker _dataBroker;
    private readonly INavigationService _navigationService;
    private readonly ICategoryRepository _categoryRepository;

    private readonly Subject<Unit> _closePromoScreen = new();
    private readonly Subject<Unit> _onNavigate = new();

    public ExtraPromotionViewModel(Parameter parameter, INavigationService navigationService, ICategoryRepository categoryRepository, IAdminContext adminContext,
        IDataBroker dataBroker)
    {
        _extraPromotion = parameter.ExtraPromotion;
        _navigationService = navigationService;
        _categoryRepository = categoryRepository;
        _adminContext = adminContext;
        _dataBroker = dataBroker;

        // Debouncing keeps repeated taps from starting overlapping navigations, and the
        // subscription is disposed with the screen through CloseDisposable.
        _onNavigate
            .PerformDebouncingTask(NavigateTo)
            .Subscribe()
            .AddTo(CloseDisposable);
    }

    public string ImageUrl => _extraPromotion.Picture;

    public IObservable<Unit> OnClosePromoScreenCommand => _closePromoScreen.Debounce();

    public override async Task Start()
    {
        await base.Start();
        // The promotion is marked as shown as soon as the popup starts, before any tap or close.
        _adminContext.AddShowedExtraPromotion(_extraPromotion.Id);
    }
    public void Close()
    {
        Firebase.PopupClose(_extraPromotion);
        _closePromoScreen.OnNext(Unit.Default);
    }
    public void OpenPromo()
    {
        Firebase.PopupClick(_extraPromotion);
        _onNavigate.OnNext(Unit.Default);
    }

    private async Task NavigateTo()
    {
        var (destination, parameter) = await GetDestination();
        // The popup closes even when no destination resolves, so a failed category lookup or a bad
        // store code just dismisses it.
        _closePromoScreen.OnNext(Unit.Default);
        if (destination != null)
        {
            _navigationService.NavigateTo(destination, parameter);
        }
    }

    private async Task<(Type? destination, object? parameter)> GetDestination()
    {
        switch (_extraPromotion.Transition)
        {
            case ExtraPromotionTransition.ToCabinet:
                return (typeof(ProfileViewModel), null);

            case ExtraPromotionTransition.ToCategory:
                return await GetCategoryCaseDestination(_extraPromotion.TransitionCode);

            case ExtraPromotionTransition.ToStore:
                return GetStoreCaseDestination(_extraPromotion.TransitionCode);

            case ExtraPromotionTransition.ToCashback:
                return (typeof(LoyaltyTabViewModel), null);

            case ExtraPromotionTransition.ToCart:
                return (typeof(CartScreenViewModel), null);

            default:
                // Unknown transitions give (null, null), which closes the popup without
                // navigating.
                return default;
        }
    }

    private async Task<(Type? destination, object? parameter)> GetCategoryCaseDestination(string transitionCode)
    {
        // Blank or whitespace-only codes skip the repository call entirely.
        if (string.IsNullOrWhiteSpace(transitionCode))
        { 
            return default;
        }

        var destinationResult = await ResolveCategory(transitionCode);

        if (destinationResult.IsFailure)
        {
            return default;
        }

        return destinationResult.Value;
    }

    private (Type? destination, object? parameter) GetStoreCaseDestination(string transitionCode)
    {
        if (string.IsNullOrEmpty(transitionCode))
        {
            return default;
        }

        // The code must parse as an int: "42" opens store details for store 42, while "42a" gives
        // no destination.
        if (!int.TryParse(transitionCode, out var storeId))
        {
            return default;
        }

        return (typeof(StoreDetailsViewModel), new StoreDetailsViewModel.Parameter(storeId));
    }

    private async Task<Result<(Type? destination, object? parameter), DomainError>> ResolveCategory(string categoryCode)
    {
        var categoryResult = await _categoryRepository.GetCategoriesTree(categoryCode);

        if (categoryResult.IsFailure)
        {
            return Result.Failure<(Type? destination, object? parameter), DomainError>(categoryResult.Error);
        }

        // Only the first root of the returned tree is used; an empty tree reaches the UnknownError
        // failure below.
        var category = categoryResult.Value.FirstOrDefault();

        if (category is not null)
        {
            if (category.Items is not null)
            {

                //Категория содержит в себе более 1 другой категории
                if (category.Items.Count > 1)
                {
                    return Result.Success<(Type? destination, object? parameter), DomainError>((typeof(CategoryViewModel),
                        new CategoryViewModel.Parameter(category)));
                }

                //Категория содержит в себе только 1 категорию, но сразу открывает
                //товары этой категории
                if (category.Items.Count == 1)
                {
                    return Result.Success<(Type? destination, object? parameter), DomainError>((typeof(CatalogProductsViewModel),
                        _dataBroker.Push(new CatalogProductsViewModel.Parameter(category.Items.First(), null))));
                }
            }

            // This is reached when Items is null or empty, so the category's own products are
            // opened. The parameter goes through the data broker, and the value Push returns is
            // what navigation receives.
            var parameter = _dataBroker.Push(new CatalogProductsViewModel.Parameter(category, null));
            
            //Категория открывает сразу товары
            return Result.Success<(Type? destination, object? parameter), DomainError>((typeof(CatalogProductsViewModel), parameter));
        } 

        return Result.Failure<(Type? destination, object? parameter), DomainError>(new UnknownError());
    }

    /// <summary>
    /// Carries the promotion to show; the constructor reads it once into _extraPromotion.
    /// </summary>
    public class Parameter
    {
        public ExtraPromotion ExtraPromotion { get; }

        public Parameter(ExtraPromotion extraPromotion)
        {
            ExtraPromotion = extraPromotion;
        }
    }
}
