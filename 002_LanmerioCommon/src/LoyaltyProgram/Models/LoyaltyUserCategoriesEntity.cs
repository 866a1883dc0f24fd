/*
 * Two flags that mark a loyalty user as retired or as an old user.
 */
namespace Lanmerio.Common.LoyaltyProgram.Models
{
    public class LoyaltyUserCategoriesEntity
    {
        public bool IsRetired { get; set; }

        public bool IsOldUser { get; set; }
    }
}
