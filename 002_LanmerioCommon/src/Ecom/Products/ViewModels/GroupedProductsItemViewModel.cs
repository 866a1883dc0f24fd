/*
 * Immutable group row that pairs a heading text with a product collection. It keeps the collection
 * instance passed in, so later changes to that collection appear in this group.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;

namespace Lanmerio.Common.Ecom.Products.ViewModels
{
    public class GroupedProductsItemViewModel : BaseItemViewModel
    {
        public GroupedProductsItemViewModel(
            string title,
            ObservableRangeCollection<ProductItemViewModel> products)
        {
            Title = title;
            Products = products;
        }

        public string Title { get; }

        public ObservableRangeCollection<ProductItemViewModel> Products { get; }
    }
}
