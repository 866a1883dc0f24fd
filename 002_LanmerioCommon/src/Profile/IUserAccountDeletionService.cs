/*
 * Deletes the user account and reports one DeletionResult.
 */
using System.Threading.Tasks;

namespace Lanmerio.Common.Profile;

public interface IUserAccountDeletionService
{
    Task<DeletionResult> DeleteAccount();
}
