/*
 * An immutable view of one loyalty transaction: its type, number, receiving time and amount; the
 * points, express points and stamps added and removed; any delayed points with an optional book
 * date; and its products.
 */
using System;
using System.Collections.Generic;
namespace Lanmerio.Common.LoyaltyProgram.Models
{
    public class LoyaltyTransactionDetails
    {
        /// <summary>
        /// Every argument is stored as given. The products list is kept by reference, so later
        /// changes to that list show through Products.
        /// </summary>
        public LoyaltyTransactionDetails(string type, string number, DateTime receivingDateTime, double amount,
            decimal addedPoints, decimal addedExpressPoints, decimal addedStamps, decimal removedPoints, decimal removedExpressPoints, decimal removedStamps,
            decimal delayedPoints, DateTime? delayedPointsBookDate,
            List<LoyaltyProduct> products)
        {
            Type = type;
            Number = number;
            ReceivingDateTime = receivingDateTime;
            Amount = amount;
            AddedPoints = addedPoints;
            AddedExpressPoints = addedExpressPoints;
            AddedStamps = addedStamps;
            RemovedPoints = removedPoints;
            RemovedExpressPoints = removedExpressPoints;
            RemovedStamps = removedStamps;
            DelayedPoints = delayedPoints;
            DelayedPointsBookDate = delayedPointsBookDate;
            Products = products;
        }

        public string Type { get; }
        
        public string Number { get; }
        
        public DateTime ReceivingDateTime { get; }

        public double Amount { get; }
        
        public decimal AddedPoints { get; }

        public decimal AddedExpressPoints { get; }
        
        public decimal AddedStamps { get; }

        public decimal RemovedPoints { get; }

        public decimal RemovedExpressPoints { get; }
        
        public decimal RemovedStamps { get; }

        public decimal DelayedPoints { get; }
        
        /// <summary>
        /// This is nullable, unlike the book date in LoyaltyProgramPurchase, so a transaction here
        /// can have no book date.
        /// </summary>
        public DateTime? DelayedPointsBookDate { get; }
        
        public List<LoyaltyProduct> Products { get; }
    }
}
