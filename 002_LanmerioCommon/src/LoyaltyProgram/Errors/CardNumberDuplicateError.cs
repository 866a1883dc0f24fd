/*
 * Domain error type with no fields of its own; it only calls the parameterless DomainError
 * constructor.
 */
using Lanmerio.Common.Base.Errors.Domain;

namespace Lanmerio.Common.LoyaltyProgram.Errors
{
	public class CardNumberDuplicateError : DomainError
	{
        public CardNumberDuplicateError() : base()
        {
        }
    }
}
