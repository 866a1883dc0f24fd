/*
 * Whether stores are shown as a list or on a map.
 */
namespace Lanmerio.Common.Profile.Stores.Enums;

public enum StoresContentState
{
    List,
    Map
}
