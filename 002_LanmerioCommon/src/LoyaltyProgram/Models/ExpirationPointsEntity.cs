/*
 * Describes an amount of points of one expiration point type and the date those points expire.
 */
using System;
using Lanmerio.Common.LoyaltyProgram.Enums;

namespace Lanmerio.Common.LoyaltyProgram.Models
{
    public class ExpirationPointsEntity
    {
        public decimal Points { get; set; }
        public ExpirationPointType PointType { get; set; }
        public DateTime ExpirationDate { get; set; }
    }
}
