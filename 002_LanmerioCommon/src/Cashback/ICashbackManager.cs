/*
 * Gets the available cashback balance with no arguments, returning either the balance or a domain
 * error.
 */
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Cashback.Models;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Cashback
{
    public interface ICashbackManager
    {
        Task<Result<CashbackBalance, DomainError>> GetAwailableBalanceAsync();
    }
}
