using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Cashback.Transactions.Dto;
using Refit;

namespace Lanmerio.Common.Cashback.Transactions.Services;

/// <summary>
/// Refit contract for the cashback operations history; the profile token goes in the
/// access_token header, the account id as muid.
/// </summary>
public interface ITransactionsApi
{
    [Get("/transactions")]
    Task<TransactionsResponseDto> GetTransactionsAsync(
        [Header("access_token")] string token80,
        string muid,
        string date_from,
        string date_till,
        string filters,
        CancellationToken cancellationToken);

    [Get("/transactions/{transactionId}")]
    Task<TransactionDetailsDto> GetTransactionDetailsAsync(
        long transactionId,
        [Header("access_token")] string token80,
        string muid,
        CancellationToken cancellationToken);
}
