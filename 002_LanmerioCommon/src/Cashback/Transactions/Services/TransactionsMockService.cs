/*
 * Implements ITransactionsService with fixed data and no I/O. The list call hands back one
 * response object built when the instance is created, and the details call builds a new record on
 * every call. Both methods succeed every time and ignore their arguments. Neither method awaits
 * anything, so each returned task is already complete when it is handed back.
 */
using System;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Cashback.Transactions.Models;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Cashback.Transactions.Services
{
    public class TransactionsMockService : ITransactionsService
    {
        /// <summary>
        /// Five entries with the same amount and id, one for each of five TransactionType values.
        /// Each DateTime.Now is read once, when the instance is constructed, so the dates do not
        /// move on later calls. GetTransactionsAsync returns this same object every time, so a
        /// caller that changes its list changes what later calls return.
        /// </summary>
        private TransactionsResponseModel _mock = new()
        {
            Transactions = new()
            {
                new TransactionModel
                {
                    PaymentAmount = 34,
                    TransactionDate = DateTime.Now,
                    TransactionId = 343,
                    TransactionType = Enums.TransactionType.Payment
                },
                new TransactionModel
                {
                    PaymentAmount = 34,
                    TransactionDate = DateTime.Now,
                    TransactionId = 343,
                    TransactionType = Enums.TransactionType.CashBack
                },
                new TransactionModel
                {
                    PaymentAmount = 34,
                    TransactionDate = DateTime.Now,
                    TransactionId = 343,
                    TransactionType = Enums.TransactionType.RefundCancel
                },
                new TransactionModel
                {
                    PaymentAmount = 34,
                    TransactionDate = DateTime.Now,
                    TransactionId = 343,
                    TransactionType = Enums.TransactionType.Refund
                },
                new TransactionModel
                {
                    PaymentAmount = 34,
                    TransactionDate = DateTime.Now,
                    TransactionId = 343,
                    TransactionType = Enums.TransactionType.TopupCancel
                }
            }
        };
        public TransactionsMockService()
        {
        }

        /// <summary>
        /// transactionId is ignored and the result is always a Refund with fixed values. Its
        /// TerminalId "00555511" matches the first case of TransactionDetailsViewModel.GetAppName.
        /// </summary>
        public async Task<Result<TransactionDetailsModel, DomainError>> GetTransactionDetailsAsync(long transactionId)
        {
            return Result.Success<TransactionDetailsModel, DomainError>(new TransactionDetailsModel
            {
                TransactionDate = DateTime.Now,
                CashRegNo = "56",
                CashRegTxnSeq = "435",
                Muid = "435",
                ShopNo = "4",
                PaymentAmount = 435,
                RefNumber = "ds",
                Rrn = "345",
                TerminalId = "00555511",
                TransactionId = 435,
                TransactionType = Enums.TransactionType.Refund
            });
        }

        /// <summary>
        /// from, to and filters are ignored, so changing the period or the type filter on the
        /// history screen gives the same five entries.
        /// </summary>
        public async Task<Result<TransactionsResponseModel, DomainError>> GetTransactionsAsync(DateTime? from, DateTime? to, int? filters)
        {
            return Result.Success<TransactionsResponseModel, DomainError>(_mock);
        }
    }
}
