/*
 * Holds one discount from a cart summary: amount, percent, end-date text and the loyalty-program
 * flag. Only that flag cannot be changed after construction.
 */
namespace Lanmerio.Common.Ecom.Cart
{
    public class CartDiscount
    {
        public CartDiscount(double value, int valueInPercent, string endDate, bool isLoyaltyProgramDiscount)
        {
            Value = value;
            ValueInPercent = valueInPercent;
            EndDate = endDate;
            IsLoyaltyProgramDiscount = isLoyaltyProgramDiscount;
        }

        public double Value { get; set; }
        public int ValueInPercent { get; set; }
        public string EndDate { get; set; }
        public bool IsLoyaltyProgramDiscount { get; }
    }
}
