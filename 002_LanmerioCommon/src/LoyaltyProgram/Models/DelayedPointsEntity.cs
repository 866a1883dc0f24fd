/*
 * Holds a list of delayed-points entries. Each entry ties an amount of points to a customer, a
 * points type and a transaction. The date the points are booked is kept apart from the transaction
 * date.
 */
using System;
using System.Collections.Generic;
namespace Lanmerio.Common.LoyaltyProgram.Models
{
    public class DelayedPointsEntity
    {
        public List<DelayedPointsEntryEntity> DelayedPoints { get; set; }

        public DelayedPointsEntity(List<DelayedPointsEntryEntity> delayedPoints)
        {
            DelayedPoints = delayedPoints;
        }
    }

    public class DelayedPointsEntryEntity
    {
        public decimal Points { get; set; }
        public long CustomerId { get; set; }
        public string PointsType { get; set; } = string.Empty;
        public string PointsTypeName { get; set; } = string.Empty;
        public DateTime BookDate { get; set; }
        public DateTime TransactionDate { get; set; }
        public long TransactionId { get; set; }
        public string TransactionNumber { get; set; } = string.Empty;
    }
}
