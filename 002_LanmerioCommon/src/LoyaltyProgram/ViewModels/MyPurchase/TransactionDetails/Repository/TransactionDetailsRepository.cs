/*
 * Fetches a transaction's details from the service and returns them as a Result carrying either
 * the details or a DomainError.
 */
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.LoyaltyProgram.Services.TransactionDetails;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase.TransactionDetails.Repository;

public class TransactionDetailsRepository : ITransactionDetailsRepository
{
    private readonly ITransactionDetailsService _transactionDetailsService;

    public TransactionDetailsRepository(ITransactionDetailsService transactionDetailsService)
    {
        _transactionDetailsService = transactionDetailsService;
    }

    public async Task<Result<LoyaltyTransactionDetails, DomainError>> GetPurchaseDetails(string transactionDetails)
    {
        // The string argument is handed to the service unchanged.
        var purchaseDetailsResult = await _transactionDetailsService.GetTransactionDetails(transactionDetails);

        // The service's outcome is rebuilt as a new Result. A failure copies its error and a
        // success copies its value, so callers only need the IsSuccess or IsFailure check.
        return purchaseDetailsResult.IsFailure
            ? Result.Failure<LoyaltyTransactionDetails, DomainError>(purchaseDetailsResult.Error)
            : Result.Success<LoyaltyTransactionDetails, DomainError>(purchaseDetailsResult.Value);
    }
}
