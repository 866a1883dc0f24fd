/*
 * A loyalty purchase record: transaction id and number, operation type and time, total, points,
 * e-points, stamps, source, store id and comments, plus a delayed-points amount, book date and
 * index. Everything except the delayed-points values and the IsOperationTimeOnly flag is fixed at
 * construction.
 */
using System;
using Lanmerio.Common.LoyaltyProgram.Enums;

namespace Lanmerio.Common.LoyaltyProgram.Models
{
    public class LoyaltyProgramPurchase
    {
        /// <summary>
        /// isOperationTimeOnly defaults to false. The delayed-points values start from whatever is
        /// passed here.
        /// </summary>
        public LoyaltyProgramPurchase(long transactionId, string transactionNumber, 
            LoyaltyPurchaseOperationTypeDto operationType, DateTime operationTime, decimal total, decimal points, decimal epoints, decimal stamps, string source,
            int? storeExternalId, decimal delayedPoints, DateTime delayedPointsBookDate, int delayedPointsIndex, string comments, 
            bool isOperationTimeOnly = false)
        {
            TransactionId = transactionId;
            TransactionNumber = transactionNumber;
            OperationType = operationType;
            OperationTime = operationTime;
            Total = total;
            Points = points;
            EPoints = epoints;
            Stamps = stamps;
            DelayedPoints = delayedPoints;
            DelayedPointsBookDate = delayedPointsBookDate;
            DelayedPointsIndex = delayedPointsIndex;
            Comments = comments;
            Source = source;
            StoreExternalId = storeExternalId;
            IsOperationTimeOnly = isOperationTimeOnly;
        }

        public long TransactionId { get; }

        public string TransactionNumber { get; }

        public LoyaltyPurchaseOperationTypeDto OperationType { get; }

        public DateTime OperationTime { get; }

        public decimal Total { get; }

        public decimal Points { get; }
        
        public decimal Stamps { get; }
        
        public string Source { get; }

        public decimal EPoints { get; }

        /// <summary>
        /// The three delayed-points properties have private setters, so after construction they
        /// change only through SetDelayedPoints.
        /// </summary>
        public decimal DelayedPoints { get; private set; }

        public DateTime DelayedPointsBookDate { get; private set; }

        public int DelayedPointsIndex { get; private set;  }

        public int? StoreExternalId { get; }

        public bool IsOperationTimeOnly { get; set; }

        public string Comments { get; }

        /// <summary>
        /// Replaces all three delayed-points values in one call, which keeps amount, book date and
        /// index in step. The values are not checked.
        /// </summary>
        public void SetDelayedPoints(decimal points, DateTime bookDate, int delayedPointsIndex)
        {
            DelayedPoints = points;
            DelayedPointsBookDate = bookDate;
            DelayedPointsIndex = delayedPointsIndex;
        }
    }
}
