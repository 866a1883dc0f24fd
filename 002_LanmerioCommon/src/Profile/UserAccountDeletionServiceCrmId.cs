/*
 * CRM identifiers for the production and test setups.
 */
namespace Lanmerio.Common.Profile;

public static class UserAccountDeletionServiceCrmId
{
    public const string Prod = "<PROD_CRM_ID>";
    public const string Test = "<TEST_CRM_ID>";
}
