/*
 * Kinds of device biometry, as returned by IBiometryManager.CanAuthenticate.
 */
namespace Lanmerio.Common.SafeEntrance.Enums;

public enum BiometryTypes
{
    Touch,
    Face,
    Other,
    None,
    NotGrantedFaceId
}
