/*
 * An immutable city value whose identity is its FIAS id alone. Equality and hashing both use only
 * FiasId, so two City objects with the same FiasId but different names or flags count as equal in
 * sets and as dictionary keys.
 */
namespace Lanmerio.Common.Ecom.Address.Models
{
    public class City
    {
        public City(long ecomId,
                    string fiasId,
                    string name,
                    bool isDefault,
                    List<string> childFiasIds,
                    bool isInloyalty)
        {
            EcomId        = ecomId;
            FiasId        = fiasId;
            Name          = name;
            IsDefault     = isDefault;
            ChildFiasIds  = childFiasIds;
            IsInLoyalty   = isInloyalty;
        }

        public bool IsDefault { get; }

        public long EcomId { get; }

        public string FiasId { get; }

        public string Name { get; }

        /// <summary>
        /// The list is stored by reference as passed, so later changes the caller makes to it show
        /// through this property.
        /// </summary>
        public List<string> ChildFiasIds { get; }

        public bool IsInLoyalty { get; }

        public override int GetHashCode()
        {
            return FiasId.GetHashCode();
        }

        public override bool Equals(object? obj)
        {
            return obj is City city &&
                   city.FiasId == FiasId;
        }
    }
}
