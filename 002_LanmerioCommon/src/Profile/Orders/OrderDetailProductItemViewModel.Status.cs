namespace Lanmerio.Common.Profile.Orders
{
    public partial class OrderDetailProductItemViewModel
    {
        /// <summary>
        /// The store took the item out of the order: nothing of it is left.
        /// </summary>
        public bool IsCanceled => _product.Qty <= 0;
    }
}
