/*
 * Holds a stamp count, a text describing that count and the offered products, all read-only from
 * outside. The constructor enumerates the product sequence once into a new list.
 */
using static Lanmerio.Common.Ecom.Cart.StampsWithdrawViewModel;

namespace Lanmerio.Common.Ecom.Cart.StampsWithdraw
{
    public class StampDiscountModel
    {
        public int Stamps { get; private set; }
        public string CountDescription { get; private set; }
        public List<StampsWithdrawProductItemViewModel> Products { get; private set; }

        public StampDiscountModel(int stamps, string countDescription, IEnumerable<StampsWithdrawProductItemViewModel> products)
        {
            Stamps = stamps;
            CountDescription = countDescription;
            Products = products.ToList();
        }
    }
}
