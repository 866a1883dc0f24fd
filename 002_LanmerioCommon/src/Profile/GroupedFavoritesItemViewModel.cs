/*
 * Item view model that pairs a title with a caller-supplied collection of product item view
 * models. The constructor stores the collection reference itself, so later changes the caller
 * makes to that collection show through Products.
 */
#region

using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;

#endregion

namespace Lanmerio.Common.Profile
{
    public class GroupedFavoritesItemViewModel : BaseItemViewModel
    {
        public GroupedFavoritesItemViewModel(
            string title,
            ObservableRangeCollection<ProductItemViewModel> products) =>
            (Title, Products) = (title, products);

        public string Title { get; }

        public ObservableRangeCollection<ProductItemViewModel> Products { get; }
    }
}
