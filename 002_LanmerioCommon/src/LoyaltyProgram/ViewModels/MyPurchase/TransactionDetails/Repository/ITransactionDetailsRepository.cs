/*
 * Declares a repository read of LoyaltyTransactionDetails keyed by its string parameter, with a
 * DomainError on failure.
 */
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.LoyaltyProgram.Models;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase.TransactionDetails.Repository;

public interface ITransactionDetailsRepository
{
    Task<Result<LoyaltyTransactionDetails, DomainError>> GetPurchaseDetails(string transactionDetails);
}
