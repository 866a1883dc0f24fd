/*
 * Runs the checkout API calls through IRequestExecutor at token level L80 and returns Result
 * values whose failures are already domain errors. For each call, the executor supplies the
 * cancellation token and token model, and the API method is invoked inside its lambda. Map keeps
 * the success value as it is and routes the failure through a CheckoutErrorExtensions mapper or
 * ToBaseDomainError. Segment and the batch OrderData also validate the successful payload with
 * Ensure before mapping, so an incomplete response is reported like a failed call.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using CSharpFunctionalExtensions;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.Cart;

public class CheckoutService
{
	private readonly ICheckoutApi _checkoutApi;
	private readonly IRequestExecutor _requestExecutor;

	public CheckoutService(ICheckoutApi checkoutApi, IRequestExecutor requestExecutor)
	{
		_checkoutApi = checkoutApi;
		_requestExecutor = requestExecutor;
	}
	/// <summary>
	/// A single static instance is shared by every service and every failed batch check.
	/// </summary>
	private static readonly ServiceError s_defaultError = new ApiContractError();

	public async Task<Result<CheckoutDto, Base.Errors.Domain.DomainError>> GetData(CheckoutDataRequest request)
	{
		// The request is serialized with Newtonsoft and sent to Data as a JSON string, not as an
		// object.
		var json = JsonConvert.SerializeObject(request);
		var token = await _requestExecutor.ExecuteWithToken(
				(cancellationToken, tokenModel) => _checkoutApi.Data(tokenModel.Token, json, cancellationToken),
				TokenLevel.L80)
			.ConfigureAwait(false);

		return token.Map(dto => dto, CheckoutErrorExtensions.ToCheckoutDataError);
	}

	public async Task<Result<CheckoutCommitResultDto, Base.Errors.Domain.DomainError>> Commit(CheckoutCommitDto commitData)
	{
		var commit = await _requestExecutor.ExecuteWithToken(
				(cancellationToken, tokenModel) => _checkoutApi.Commit(tokenModel.Token, commitData, cancellationToken),
				TokenLevel.L80)
			.ConfigureAwait(false);

		return commit.Map(dto => dto, CheckoutErrorExtensions.ToCheckoutCommitError);
	}

	public async Task<Result<CheckoutSegmentResponseDto, Base.Errors.Domain.DomainError>> Segment()
	{
		var segment = await _requestExecutor.ExecuteWithToken(
				(cancellationToken, tokenModel) => _checkoutApi.Segment(tokenModel.Token, cancellationToken),
				TokenLevel.L80)
			.ConfigureAwait(false);
		// Ensure acts only on a success, so failed calls pass straight to the mapper. A response
		// with no content or any blank informer text becomes a synthetic 400 with code
		// comarch_no_connect. ToCheckoutSegmentPointsError therefore maps it to
		// CheckoutNoComarchError, just as it maps a real outage report.
		var ensure = segment.Ensure(response => response.Content is not null
		                                        && !string.IsNullOrWhiteSpace(response.Content.InformerActiveTwoMechanicRawText)
		                                        && !string.IsNullOrWhiteSpace(response.Content.InformerIsAlcoholRawText)
		                                        && !string.IsNullOrWhiteSpace(response.Content.InformerNoPointsRawText)
		                                        && !string.IsNullOrWhiteSpace(response.Content.InformerComarchNoConnectRawText),
			new UnsuccessfulStatusCodeError<CheckoutSegmentResponseDto>(HttpStatusCode.BadRequest, null, new CheckoutSegmentResponseDto
				{
					Errors =
					[
						new CheckoutSegmentResponseErrorDto
						{
							Code = "comarch_no_connect"
						}
					]
				}));
		return ensure.Map(response => response, CheckoutErrorExtensions.ToCheckoutSegmentPointsError);
	}

	public async Task<Result<CheckoutPointsResponseDto, Base.Errors.Domain.DomainError>> Points()
	{
		var points = await _requestExecutor.ExecuteWithToken(
				(cancellationToken, tokenModel) => _checkoutApi.Points(tokenModel.Token, cancellationToken),
				TokenLevel.L80)
			.ConfigureAwait(false);

		// Shares the segment mapper, so a 500 or a comarch_no_connect code also yields
		// CheckoutNoComarchError here.
		return points.Map(response => response, CheckoutErrorExtensions.ToCheckoutSegmentPointsError);
	}

	public async Task<Result<OrderDetailsDto, Base.Errors.Domain.DomainError>> OrderData(string orderId)
	{
		var response = await _requestExecutor.ExecuteWithToken(
				(cancellationToken, tokenModel) => _checkoutApi.OrderData(tokenModel.Token, orderId, cancellationToken),
				TokenLevel.L80)
			.ConfigureAwait(false);
		// No checkout-specific mapping applies. Failures become base domain errors, and the
		// payload is not validated.
		return response.Map(dto => dto, err => err.ToBaseDomainError());
	}

	public async Task<Result<OrderDetailsDto, Base.Errors.Domain.DomainError>[]> OrderData(string[] orderIds)
	{
		// Starts one request per id at once and awaits them all. The array keeps the order of
		// orderIds, and each entry succeeds or fails on its own; an empty input gives an empty
		// array. The checks run in order, and the first one that fails gives ApiContractError. For
		// example, a response with no deliveries fails even when Payments and Shop are present.
		return await Task.WhenAll(orderIds.Select(async id => (await _requestExecutor
				.ExecuteWithToken((cancellationToken, tokenModel) => _checkoutApi.OrderData(tokenModel.Token,
						id, cancellationToken),
					TokenLevel.L80)
				.ConfigureAwait(false))
			.Ensure(x => x != null, s_defaultError)
			.Ensure(x => x.Deliveries != null && x.Deliveries.Length > 0, s_defaultError)
			.Ensure(x => x.Payments != null && x.Payments.Length > 0, s_defaultError)
			.Ensure(x => x.Shop != null, s_defaultError)
			.Map(x => x, x => x.ToBaseDomainError())))
			.ConfigureAwait(false);
	}
}
