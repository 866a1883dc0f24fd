/*
 * A CategoryItemViewModel subtype that adds nothing, passing the category to its base.
 */
using Lanmerio.Common.Ecom;

namespace Lanmerio.Common.Home
{
    public class CashbackAvailableCategoryItemViewModel : CategoryItemViewModel
    {
        public CashbackAvailableCategoryItemViewModel(Category category) : base(category) { }
    }
}
