/*
 * Wraps an optional loyalty id that is set once in the constructor and is read-only afterwards.
 */
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom;

namespace Lanmerio.Common.LoyaltyProgram.Models
{
    public class LoyaltyEnrollmentModel
    {
        public LoyaltyEnrollmentModel(int? loyaltyId)
        {
            LoyaltyId = loyaltyId;
        }
        
        public int? LoyaltyId { get; }
    }
}
