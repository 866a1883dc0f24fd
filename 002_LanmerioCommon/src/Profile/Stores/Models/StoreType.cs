/*
 * Store kinds; None is zero, the default value.
 */
namespace Lanmerio.Common.Profile.Stores.Models;

public enum StoreType
{
    None,
    Supermarket,
    Gipermarket
}
