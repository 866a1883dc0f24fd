/*
 * Values start at 1, so the default value 0 matches no named member.
 */
namespace Lanmerio.Common.Ecom
{
    public enum SelectedBonusMechanicType
    {
        None = 1,
        Points = 2,
        Promocode = 3,
    }
}
