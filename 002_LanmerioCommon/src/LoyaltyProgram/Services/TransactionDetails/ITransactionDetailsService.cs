/*
 * Declares a lookup of one loyalty transaction's details by id, returning a DomainError on
 * failure.
 */
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.LoyaltyProgram.Models;

namespace Lanmerio.Common.LoyaltyProgram.Services.TransactionDetails;

public interface ITransactionDetailsService
{
    Task<Result<LoyaltyTransactionDetails, DomainError>> GetTransactionDetails(string transactionId);
}
