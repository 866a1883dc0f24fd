/*
 * Holds one discount's amount, percent, end date and loyalty flag. Value is settable after
 * construction; the other properties are fixed by the constructor.
 */
using System;

namespace Lanmerio.Common.Ecom
{
    public class Discount
    {
        public double Value { get; set; }

        public int ValueInPercent { get; }

        public DateTime EndDate { get; }

        public bool IsLoyaltyProgramDiscount { get; }

        public Discount(double value, int valueInPercent, DateTime endDate, bool isLoyaltyProgramDiscount)
        {
            Value = value;
            ValueInPercent = valueInPercent;
            EndDate = endDate;
            IsLoyaltyProgramDiscount = isLoyaltyProgramDiscount;
        }
    }
}
