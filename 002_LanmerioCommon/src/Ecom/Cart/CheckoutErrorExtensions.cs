/*
 * Converts service-level failures from checkout calls into domain errors the UI can act on. Each
 * method first tests whether the failure is an unsuccessful-status error carrying a specific
 * response DTO. It then checks the status code, the error code text and the HTTP message in a
 * fixed order, and returns the first checkout-specific error that matches. Anything unmatched
 * falls back to ToBaseDomainError. CheckoutService passes these methods as the failure mappers for
 * its API calls.
 */
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Ecom.Cart.Errors;
using Lanmerio.Common.Ecom.DTO;
using System.Linq;
using System.Net;

namespace Lanmerio.Common.Ecom.Cart;

public static class CheckoutErrorExtensions
{
	public static DomainError ToCheckoutCommitError(ServiceError serviceError)
	{
		// Matches only when the failure's content was read as CheckoutCommitResultDto; other
		// content types skip to the time-slot check and then the base mapping.
		if (serviceError is IUnsuccessfulStatusCodeError<CheckoutCommitResultDto> unsuccessfulStatusCode)
		{
			// Exact, case-sensitive comparison, checked before any other code, and the server's
			// message is carried over.
			if (unsuccessfulStatusCode.StatusCode == HttpStatusCode.BadRequest
			    && unsuccessfulStatusCode.Content is not null
			    && unsuccessfulStatusCode.Content.Error == "incorrect_address")
				return new IncorrectAddressError {Message = unsuccessfulStatusCode.Content.Message};
			// Lowercased substring match, so an Error such as "Comarch_No_Connect_timeout" also
			// maps to the no-connection error.
			if (unsuccessfulStatusCode.StatusCode == HttpStatusCode.BadRequest
			    && unsuccessfulStatusCode.Content is not null
			    && unsuccessfulStatusCode.Content.Error is not null
			    && unsuccessfulStatusCode.Content.Error.ToLower().Contains("comarch_no_connect")
			   )
				return new CheckoutNoComarchError();
			// The raw HTTP message is checked whatever the status code, so a connection failure is
			// still caught when the content could not be read.
			if(unsuccessfulStatusCode.HttpMessage is not null && unsuccessfulStatusCode.HttpMessage.ToLower().Contains("comarch_no_connect"))
				return new CheckoutNoComarchError();
			// Error "1" on a 400 or 500 becomes the no-points-payment error, but only after both
			// no-connection checks have failed.
			if ((unsuccessfulStatusCode.StatusCode == HttpStatusCode.BadRequest
			     || unsuccessfulStatusCode.StatusCode == HttpStatusCode.InternalServerError)
			    && unsuccessfulStatusCode.Content is not null
			    && unsuccessfulStatusCode.Content.Error == "1")
				return new CheckoutNoPointsPayment {Message = unsuccessfulStatusCode.Content.Message};
		}

		// Any failure typed with ExpiredTimeSlotResponseDto maps to ExpiredTimeSlotError, whatever
		// its status or content.
		if (serviceError is IUnsuccessfulStatusCodeError<ExpiredTimeSlotResponseDto>)
			return new ExpiredTimeSlotError();

		return serviceError.ToBaseDomainError();
	}

	public static DomainError ToCheckoutSegmentPointsError(ServiceError serviceError)
	{
		if(serviceError is IUnsuccessfulStatusCodeError<CheckoutSegmentResponseDto> segmentResponse)
		{
			if (segmentResponse.StatusCode == HttpStatusCode.BadRequest
			    && segmentResponse.Content is not null)
			{
				// Unlike the commit mapping, this one needs an exact Code match on one entry of
				// the Errors list. The synthetic failure built in CheckoutService.Segment reaches
				// this branch.
				var comarchNotOnlineError = segmentResponse.Content.Errors.FirstOrDefault(er => er.Code == "comarch_no_connect");
				if (comarchNotOnlineError != null)
					return new CheckoutNoComarchError();
			}
			// Every 500 on the segment or points call is reported as a no-connection error, with
			// or without content.
			if (segmentResponse.StatusCode == HttpStatusCode.InternalServerError)
				return new CheckoutNoComarchError();
		}
		if(serviceError is IUnsuccessfulStatusCodeError<CheckoutPointsResponseDto> pointsResponse)
		{
			if (pointsResponse.StatusCode == HttpStatusCode.BadRequest
			    && pointsResponse.Content is not null)
			{
				var comarchNotOnlineError = pointsResponse.Content.Errors.FirstOrDefault(er => er.Code == "comarch_no_connect");
				if (comarchNotOnlineError != null)
					return new CheckoutNoComarchError();
			}
			if (pointsResponse.StatusCode == HttpStatusCode.InternalServerError)
				return new CheckoutNoComarchError();
		}

		return serviceError.ToBaseDomainError();
	}

	public static DomainError ToCheckoutDataError(ServiceError error)
	{
		if(error is IUnsuccessfulStatusCodeError<CheckoutDto> unsuccessfulStatusCode)
		{
			if (unsuccessfulStatusCode.Content is not null
			    && unsuccessfulStatusCode.StatusCode == HttpStatusCode.BadRequest
			    && unsuccessfulStatusCode.Content is not null
			    && unsuccessfulStatusCode.Content.Errors is not null
			    && unsuccessfulStatusCode.Content.Errors.ToLower().Contains("comarch_no_connect"))
				return new CheckoutNoComarchError();
			if(unsuccessfulStatusCode.HttpMessage is not null && unsuccessfulStatusCode.HttpMessage.ToLower().Contains("comarch_no_connect"))
				return new CheckoutNoComarchError();
			// Every other typed failure becomes CheckoutNoDataError. When the content is null,
			// Errors, Message and Link are all null.
			return new CheckoutNoDataError
			{
				Errors = unsuccessfulStatusCode.Content?.Errors,
				Message = unsuccessfulStatusCode.Content?.Message,
				Link = unsuccessfulStatusCode.Content?.Link
			};
		}

		return error.ToBaseDomainError();
	}
}
