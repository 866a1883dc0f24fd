/*
 * Immutable option within a ProductFilter's Items, storing the name, code, flags and counter
 * exactly as given to the constructor without checking them.
 */
namespace Lanmerio.Common.Ecom.ProducModels.Filters
{
    public sealed class ProductFilterMultiItem
    {
        public ProductFilterMultiItem(
            string name,
            string code,
            bool disabled,
            bool isForActive,
            int counter)
        {
            Name = name;
            Code = code;
            Disabled = disabled;
            IsForActive = isForActive;
            Counter = counter;
        }

        public string Name { get; }

        public string Code { get; }

        public bool Disabled { get; }

        public bool IsForActive { get; }

        public int Counter { get; }
    }
}
