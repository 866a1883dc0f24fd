/*
 * Three token levels, L10, L20 and L80, valued 0 to 2.
 */
namespace Lanmerio.Common.PersonalCabinet.DomainModels;

public enum TokenLevel
{
    L10,
    L20,
    L80,
}
