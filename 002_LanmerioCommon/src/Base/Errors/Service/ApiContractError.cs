/*
 * Marks a failed call whose response body could not be parsed as JSON.
 */
namespace Lanmerio.Common.Base.Errors.Service
{
    internal class ApiContractError : ServiceError
    {
    }
}
