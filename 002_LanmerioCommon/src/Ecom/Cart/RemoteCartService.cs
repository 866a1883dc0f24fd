/*
 * Wraps the remote e-commerce cart endpoints behind Result-returning methods that callers use to
 * read, change and clear a cart. Each call goes through the request executor, mostly with the
 * user's token, and service failures are turned into domain errors with ToBaseDomainError. The
 * three read paths map the response with CartMapper.ValidateAndMap, then delete each offer it
 * reports as invalid, one RemoveItem call after another, before returning the mapped cart. Adding,
 * changing quantity and removing all post to the same add-or-delete endpoint and differ mainly in
 * the count they send; add and change also inspect the response for a refused change.
 */
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Ecom.Cart.Errors;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Ecom.Cart.StampsWithdraw;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using CSharpFunctionalExtensions;
using System.Linq;
using System.Net;
using System.Reactive;
using Polly.Timeout;

namespace Lanmerio.Common.Ecom.Cart;

public class RemoteCartService
{
    /// <summary>
    /// Typed client for the cart endpoints; every method builds its request and passes the call as
    /// a lambda to the executor, which supplies the cancellation token and, for ExecuteWithToken,
    /// the token model.
    /// </summary>
    private readonly IEcomApi _api;
    private readonly IRequestExecutor _requestExecutor;

    /// <summary>
    /// The service keeps no state besides these two dependencies, so each method call stands alone
    /// apart from the invalid-product cleanup.
    /// </summary>
    public RemoteCartService(IEcomApi api, IRequestExecutor requestExecutor)
    {
        _api = api;
        _requestExecutor = requestExecutor;
    }
    
    public async Task<Result<CartModel, DomainError>> Items()
    {
        // The inner await yields the service-level result; MapAsync then runs the mapping only on
        // success and converts a ServiceError into a DomainError on failure.
        return await (await _requestExecutor
            .ExecuteWithToken(
                (ct, tokenModel) => _api.Cart(tokenModel.Token, ct))
            .ConfigureAwait(false))
            .MapAsync(
                async dto =>
                {
                    var mappedResult = CartMapper.ValidateAndMap(dto);
                    // Removal is awaited before returning, so the cart is handed back only after
                    // every delete request for invalid offers has finished; a failed delete does
                    // not change this method's result.
                    await RemoveInvalidProducts(mappedResult.invalidProducts).ConfigureAwait(false);
                    return mappedResult.Cart;
                },
                (ServiceError err) => err.ToBaseDomainError())
            .ConfigureAwait(false);
    }

    public async Task<Result<StampDiscountModel, DomainError>> StampDiscount()
    {
        var result = await _requestExecutor
            .ExecuteWithToken(
                (ct, tokenModel) => _api.CartStampDiscount(tokenModel.Token, ct))
            .ConfigureAwait(false);
        
        if (result.IsFailure)
        {
            // A failure reported with status 200 and a body containing a "data" key is treated as
            // having no discount: the method succeeds with a null model, so callers must handle
            // null on success. Any other failure falls through to the mapping below.
            if (result.Error is UnsuccessfulStatusCodeError { StatusCode: HttpStatusCode.OK, HttpMessage: not null } errorResponse &&
                errorResponse.HttpMessage.ToLower().Contains("\"data\":"))
            {
                return Result.Success<StampDiscountModel, DomainError>(null);
            }
        }
        
        // On success the DTO is mapped by CartMapper.Map; failures keep their error, converted to
        // a DomainError.
        return result
            .Map(
                (x) => CartMapper.Map(x),
                (ServiceError err) => err.ToBaseDomainError());
    }

    /// <summary>
    /// Deletes offers one at a time in list order; each RemoveItem result is discarded, so a failed
    /// deletion neither stops the loop nor reaches the caller. An empty list sends no requests.
    /// </summary>
    private async Task RemoveInvalidProducts(List<ProductOffer> invalidProducts)
    {
        foreach (var product in invalidProducts)
        {
            await RemoveItem(product).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Same flow as Items, but the cart is read through CartNoCache instead of Cart.
    /// </summary>
    public async Task<Result<CartModel, DomainError>> PrepareForCheckout()
    {
        return await (await _requestExecutor
            .ExecuteWithToken((ct, tokenModel) => _api.CartNoCache(tokenModel.Token, ct))
            .ConfigureAwait(false))
            .MapAsync(async dto =>
                {
                    var mappedResult = CartMapper.ValidateAndMap(dto);
                    await RemoveInvalidProducts(mappedResult.invalidProducts).ConfigureAwait(false);
                    return mappedResult.Cart;
                },
                (ServiceError err) => err.ToBaseDomainError())
            .ConfigureAwait(false);
    }

    public async Task<Result<CartModel, DomainError>> PrepareForCheckoutNotAuth(int merchant,
        List<ProductOffer> items)
    {   
        // Uses Execute rather than ExecuteWithToken, so no user token is passed; the cart is built
        // from the given offers with empty modifications, and the merchant id is sent as a string.
        return await (await _requestExecutor
            .Execute(
                ct => _api.CartMerchantNoAuth(new CartItemNotAuthRequest
                {
                    Items = items.Select(item => new ProductOfferDto
                    {
                        Count = item.Qty,
                        BasketStep = item.BasketStep,
                        OfferId = item.Id,
                        SelectedModifications = new List<SelectedModificationDto>()
                    }).ToArray(),
                    Merchant = merchant.ToString()
                }, ct))
            .ConfigureAwait(false))
            .MapAsync(
                async dto =>
                {
                    // This response wraps the cart in a Cart property, unlike the token endpoints
                    // whose DTO is mapped directly.
                    var mappedResult = CartMapper.ValidateAndMap(dto.Cart);
                    await RemoveInvalidProducts(mappedResult.invalidProducts).ConfigureAwait(false);
                    return mappedResult.Cart;
                },
                (ServiceError err) => err.ToBaseDomainError())
            .ConfigureAwait(false);
    }

    public async Task<Result<Unit, DomainError>> AddItem(ProductOffer product)
    {
        return (await _requestExecutor
                .ExecuteWithToken((ct, tokenModel) =>
                        _api.AddOrDeleteCartItem(
                            tokenModel.Token,
                            new CartItemRequest
                            {
                                Items = new[]
                                {
                                    new ProductOfferDto
                                    {
                                        // A ProductId of 0 is sent as null. Count: for units other
                                        // than Piece with a nonzero BasketStep the add is one
                                        // basket step, otherwise 1; e.g. a weighted offer with
                                        // BasketStep 0.5 adds 0.5, while a piece offer or a step
                                        // of 0 adds 1.
                                        OfferId = product.Id,
                                        ProductId = product.ProductId == 0 ? null : product.ProductId,
                                        Count = product.UnitType is not ProductUnitType.Piece && product.BasketStep != 0 ? product.BasketStep : 1,
                                        BasketStep = product.BasketStep,
                                        SelectedModifications = product.SelectedModifications.ToDto()
                                    },
                                },
                                CanChangeOffer = true
                            }, ct))
                .ConfigureAwait(false))
                .Map(
                    x => x,
                    (ServiceError err) => err.ToBaseDomainError()
                )
                .Ensure((x) =>
                {
                    // A successful response can still report that the server refused the change;
                    // Ensure turns such a response into a failure.
                    return TryExtractChangeErrorMessage(x, out var message) is false;
                }, (x) =>
                {
                    // The message is extracted again because the out value from the predicate is
                    // not available in this error factory.
                    TryExtractChangeErrorMessage(x, out var message);
                    return (DomainError)new CartNotChanged { Message = message };
                })
            .Map(dto => Unit.Default);
    }

    public async Task<Result<Unit, DomainError>> AddCommentToItem(ProductOffer productOffer, string comment)
    {
        return (await _requestExecutor
                .ExecuteWithToken((ct, tokenModel) =>
                        _api.AddCommentToItem(
                            tokenModel.Token,
                            new CartItemAddCommentRequest
                            {
                                Items = new[]
                                {
                                    new ProductOfferBaseDto
                                    {
                                        // Only identification, modifications and the comment are
                                        // sent; the request carries no count or basket step.
                                        OfferId = productOffer.Id,
                                        ProductId = productOffer.ProductId == 0 ? null : productOffer.ProductId,
                                        SelectedModifications = productOffer.SelectedModifications.ToDto(),
                                        Comment = comment
                                    },
                                }
                            }, ct))
                .ConfigureAwait(false))
            .Map(
                dto => Unit.Default,
                (ServiceError err) => err.ToBaseDomainError()
            );
    }

    public async Task<Result<Unit, DomainError>> ChangeItemQty(ProductOffer productOffer, double newQty, double basketStep)
    {
        return (await _requestExecutor
                .ExecuteWithToken((ct, tokenModel) =>
                        _api.AddOrDeleteCartItem(
                            tokenModel.Token,
                            new CartItemRequest
                            {
                                Items = new[]
                                {
                                    new ProductOfferDto
                                    {
                                        // Sends the quantity and step given by the caller and
                                        // keeps the offer's current comment so it is sent along
                                        // with the change.
                                        OfferId = productOffer.Id,
                                        ProductId = productOffer.ProductId == 0 ? null : productOffer.ProductId,
                                        Count = newQty,
                                        BasketStep = basketStep,
                                        SelectedModifications = productOffer.SelectedModifications.ToDto(),
                                        Comment = productOffer.Comment
                                    },
                                },
                                CanChangeOffer = true
                            }, ct))
                .ConfigureAwait(false))
                .Map(
                    x => x,
                    (ServiceError err) => err.ToBaseDomainError()
                )
                .Ensure((x) =>
                {
                    return TryExtractChangeErrorMessage(x, out var message) is false;
                }, (x) =>
                {
                    TryExtractChangeErrorMessage(x, out var message);
                    return (DomainError)new CartNotChanged { Message = message };
                })
            .Map(dto => Unit.Default);
    }
    
    public async Task<Result<Unit, DomainError>> RemoveItem(ProductOffer productOffer)
    {
        return (await _requestExecutor
                .ExecuteWithToken((ct, tokenModel) =>
                        _api.AddOrDeleteCartItem(
                            tokenModel.Token,
                            new CartItemRequest
                            {
                                Items = new[]
                                {
                                    new ProductOfferDto
                                    {
                                        // A count of 0 on the add-or-delete endpoint is what
                                        // removes the offer; unlike AddItem and ChangeItemQty, the
                                        // response is not checked for a refused change.
                                        OfferId = productOffer.Id,
                                        ProductId = productOffer.ProductId == 0 ? null : productOffer.ProductId,
                                        Count = 0,
                                        BasketStep = productOffer.BasketStep,
                                        SelectedModifications = productOffer.SelectedModifications.ToDto()
                                    },
                                },
                                CanChangeOffer = true
                            }, ct))
                .ConfigureAwait(false))
            .Map(
                dto => Unit.Default,
                (ServiceError err) => err.ToBaseDomainError());
    }

    public async Task<Result<Unit, DomainError>> ClearCart()
    {
        // The response body is discarded; only success or the converted error reaches the caller.
        return (await _requestExecutor
                .ExecuteWithToken((ct, tokenModel) =>
                        _api.ClearCart(
                            tokenModel.Token, ct))
                .ConfigureAwait(false))
            .Map(
                dto => Unit.Default,
                (ServiceError err) => err.ToBaseDomainError());
    }
    
    public async Task<Result<Unit, DomainError>> ClearAdultProductFromCart()
    {
        // Same shape as ClearCart, but calls the adult-product endpoint; the response body is
        // discarded.
        return (await _requestExecutor
                .ExecuteWithToken((ct, tokenModel) =>
                        _api.ClearAdultProductFromCart(
                            tokenModel.Token, ct))
                .ConfigureAwait(false))
            .Map(
                dto => Unit.Default,
                (ServiceError err) => err.ToBaseDomainError());
    }

    public async Task<Result<Unit, DomainError>> PostCart(IEnumerable<ProductOffer> offersWithCount)
    {
        // Posts all offers in one request with each offer's own Qty. ProductId is passed as is
        // here, so a 0 is sent as 0 rather than null as in the single-item methods. An empty
        // sequence posts an empty Items array.
        return (await _requestExecutor
                .ExecuteWithToken((ct, tokenModel) =>
                        _api.AddOrDeleteCartItem(
                            tokenModel.Token,
                            new CartItemRequest
                            {
                                Items = offersWithCount.Select(p => new ProductOfferDto
                                    {
                                        OfferId = p.Id,
                                        ProductId = p.ProductId,
                                        Count = p.Qty,
                                        BasketStep = p.BasketStep,
                                        SelectedModifications = p.SelectedModifications.ToDto(),
                                    }
                                ).ToArray(),
                                CanChangeOffer = true
                            }, ct))
                .ConfigureAwait(false))
            .Map(
                dto => Unit.Default,
                (ServiceError err) => err.ToBaseDomainError()
            );
    }

    /// <summary>
    /// Returns true with the first message of the first Changed entry whose Add is false; e.g.
    /// entries [Add=true, Add=false with Msg ["m1","m2"]] give true and "m1". A failed result, no
    /// such entry, or an entry with no messages gives false.
    /// </summary>
    private static bool TryExtractChangeErrorMessage(
        Result<CartItemChangedDto, ServiceError> apiResult,
        out string message)
    {
        if (apiResult.IsSuccess)
        {
            var changed = Array.Find(apiResult.Value.Changed, (c) => c.Add == false);
            if (changed != null)
            {
                var msg = changed.Msg.FirstOrDefault();
                if (msg != null)
                {
                    message = msg;
                    return true;
                }
            }
        }

        // The empty message is set on every false path so the out parameter is always assigned.
        message = string.Empty;
        return false;
    }
}
