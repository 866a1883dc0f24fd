using Lanmerio.Common.Home;

namespace Lanmerio.Common.Ecom.ProducModels
{
    /// <summary>
    /// Adds nothing to CategoryItemViewModel; the type itself marks the super-price entry.
    /// </summary>
    public class SuperPriceCategoryItemViewModel : CategoryItemViewModel
    {
        public SuperPriceCategoryItemViewModel(Category category) : base(category) { }
    }
}
