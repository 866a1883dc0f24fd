/*
 * Loads cashback wallet operations. It gets one operation's details by id, or a list between
 * optional dates filtered by an optional type number. Each call returns a model or a domain error.
 */
using System;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Cashback.Transactions.Models;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Cashback.Transactions.Services;

public interface ITransactionsService
{
    Task<Result<TransactionDetailsModel, DomainError>> GetTransactionDetailsAsync(long transactionId);

    Task<Result<TransactionsResponseModel, DomainError>> GetTransactionsAsync(DateTime? from, DateTime? to, int? type);
}
