/*
 * Declares domain error types for cart and checkout that carry no data of their own. It also
 * declares two DTOs matching a JSON error body, an "errors" array of code and message entries,
 * bound with Newtonsoft.Json attributes.
 */
using Lanmerio.Common.Base.Errors.Domain;

namespace Lanmerio.Common.Ecom.Cart.Errors
{
    public class CartNotChanged : DomainError
    {
    }

    /// <summary>
    /// Internal, so it can be created and matched only inside this assembly.
    /// </summary>
    internal class CheckoutNoPointsPayment : DomainError
    {
    }

    public class CheckoutNoComarchError : DomainError
    {
    }

    public class ExpiredTimeSlotError : DomainError
    {
    }

    /// <summary>
    /// Errors keeps each entry's code and message exactly as received.
    /// </summary>
    public class ExpiredTimeSlotResponseDto
    {
        [Newtonsoft.Json.JsonProperty("errors")]
        public List<ExpiredErrorDto> Errors { get; set; }
    }

    public class ExpiredErrorDto
    {
        [Newtonsoft.Json.JsonProperty("code")]
        public string Code { get; set; }

        [Newtonsoft.Json.JsonProperty("message")]
        public string Message { get; set; }
    }

    public class IncorrectAddressError : DomainError
    {
    }

    public class PaymentUnsuccessfulError : DomainError
    {
    }
}
