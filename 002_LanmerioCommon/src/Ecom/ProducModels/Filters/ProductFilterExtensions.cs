namespace Lanmerio.Common.Ecom.ProducModels.Filters
{
    public static class ProductFilterExtensions
    {
        public static bool IsCanBeDisplayed(ProductFilter @this)
        {
            // Checkbox, list and any other type need only IsForActive; Disabled is ignored for
            // them.
            switch (@this.Type)
            {
                case ProductFilterType.checkbox:
                case ProductFilterType.list:
                    return @this.IsForActive;

                case ProductFilterType.multi:
                case ProductFilterType.range:
                    // Comparing to false makes a null Disabled hide the filter, not show it.
                    return @this.IsForActive && @this.Disabled == false;

                default:
                    return @this.IsForActive;
            }
        }
    }
}
