/*
 * Fetches the available cashback balance for a token and a numeric id, returning either the
 * balance or a domain error.
 */
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Cashback.Models;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Cashback
{
    public interface ICahsbackService
    {
        Task<Result<CashbackBalance, DomainError>> GetAwailableCashbackBalanceAsync(string token, int magentoId);
    }
}
