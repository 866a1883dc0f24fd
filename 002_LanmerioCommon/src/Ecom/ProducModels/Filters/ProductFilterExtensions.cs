namespace Lanmerio.Common.Ecom.ProducModels.Filters
{
    public static class ProductFilterExtensions
    {
        public static bool IsCanBeDisplayed(this ProductFilter @this)
        {
            // Check, radio and any other type need only IsForActive; Disabled is ignored for
            // them.
            switch (@this.Type)
            {
                case ProductFilterType.Check:
                case ProductFilterType.Radio:
                    return @this.IsForActive;

                case ProductFilterType.MultiCheck:
                case ProductFilterType.Range:
                    // Comparing to false makes a null Disabled hide the filter, not show it.
                    return @this.IsForActive && @this.Disabled == false;

                default:
                    return @this.IsForActive;
            }
        }
    }
}
