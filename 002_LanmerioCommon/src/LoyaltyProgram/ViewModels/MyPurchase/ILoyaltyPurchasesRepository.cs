/*
 * Declares a disposable repository that loads purchase history filtered by operation types, with a
 * flag for including stamps. Because it extends IDisposable, whoever owns an instance must dispose
 * it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.LoyaltyProgram.Enums;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase;

public interface ILoyaltyPurchasesRepository: IDisposable
{
    Task<Result<LoyaltyPurchases, DomainError>> GetHistoryAsync(
        QualifiedLoyaltyOperationType[] operationTypes,
        bool includeStamps,
        CancellationToken cancellationToken = default);
}
