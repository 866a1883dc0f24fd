/*
 * Applies a user's choice of store and receiving method. It saves the choice on the server,
 * updates the shared ecom context, then refreshes the cart, optionally adding one product offer
 * along the way. Change drives the whole flow and returns a Result whose error is always one of
 * the two fixed messages. AddProductToCart looks the product up for the active store and adds it
 * to the cart. The context is written only after the server save succeeds.
 */
using System.Threading.Tasks;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.Address.Models;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.Extensions;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.Products;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Addresses;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Extensions;
using DryIoc;
using System;

namespace Lanmerio.Common.Ecom.Address
{
    public class AddressChanger
    {
        private const string ProductAddingErrorText = "Не удалось добавить товар";
        private const string CommitStoreErrorText = "Не удалось сохранить выбранный магазин, попробуйте еще раз";
        
        private IEcomContext _ecomContext;
        private Cart.Cart _cart;
        private IProductsRepository _productsRepository;

        public AddressChanger(
            IEcomContext ecomContext,
            IProductsRepository productsRepository
        )
        {
            _ecomContext = ecomContext;
            // The cart is taken from the DI container here rather than passed in, so callers
            // cannot supply their own instance through the constructor.
            _cart = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<Cart.Cart>();
            _productsRepository = productsRepository;
        }

        public async Task<Result> Change(
            Store store,
            ReceivingMethod receivingMethod,
            bool regionSelectedManually,
            bool isFirstTimeAddressSelection,
            ProductOffer productOffer,
            DeliveryAddress lastSelectedAddressModel
        )
        {
            // Both tasks start right away, so clearing adult items runs in parallel with the save
            // rather than after it.
            var trySaveStoreOnServerTask = _ecomContext
                .SaveOnServer(store, receivingMethod);
            
            var clearAllAdultProductsTask = _cart
                .ClearAllAdultProducts();

            // Only the delivery method waits for the clearing to finish; for other methods only
            // the save is awaited.
            if (receivingMethod.IsDelivery())
            {
                await Task.WhenAll(trySaveStoreOnServerTask, clearAllAdultProductsTask);
            }
            else
            {
                await trySaveStoreOnServerTask;
            }
            
            // When the save fails, this method has not yet written to the context or the cart, so
            // the user can simply retry.
            if (trySaveStoreOnServerTask.Result.IsFailure)
            {
                return Result.Failure(CommitStoreErrorText);
            }
            
            _ecomContext.ReceivingMethod = receivingMethod;
            _ecomContext.IsStoreSelectedManually = regionSelectedManually;

            if (receivingMethod.IsDelivery())
            {
                // A null last-selected address keeps the current one, which is still passed
                // through the notifying update.
                _ecomContext.DeliveryAddress = lastSelectedAddressModel ?? _ecomContext.DeliveryAddress;
                _ecomContext.UpdateDeliveryAddressWithNotify(_ecomContext.DeliveryAddress);
            }
            
            if (productOffer != null && isFirstTimeAddressSelection)
            {
                // This check runs after the context was already updated, so a failure here leaves
                // the new store and method in place.
                if (productOffer.IsAdult && receivingMethod.IsDelivery())
                {
                    return Result.Failure(ProductAddingErrorText);
                }
                 
                // The cart is refreshed before adding and again at the end, so on this path it is
                // updated twice.
                await _cart.Update(forCheckout: true);
                var addProductToCartResult = await AddProductToCart(productOffer);

                if (addProductToCartResult.IsFailure)
                {
                    return Result.Failure(ProductAddingErrorText);
                }
            }
            
            await _cart.Update(forCheckout: true);
            return Result.Success();
        }

        private async Task<Result> AddProductToCart(ProductOffer productOffer)
        {
            // Product details are requested for the context's active store, so the created offer
            // follows that store.
            var productForAddResult = await _productsRepository
                .GetProductDetailAsync(productOffer.Code, _ecomContext.ActiveStore.Id);
 
            if (productForAddResult.IsFailure)
            {
                return Result.Failure(ProductAddingErrorText);
            }

            var offer = productForAddResult.Value.CreateOffer(
                modifications: productOffer.SelectedModifications
            );
            
            // AddItem reports a bool, and false becomes the same failure message as a failed
            // lookup.
            var result = await _cart.AddItem(offer);
            return result 
                ? Result.Success()
                : Result.Failure(ProductAddingErrorText);
        }
    }
}
