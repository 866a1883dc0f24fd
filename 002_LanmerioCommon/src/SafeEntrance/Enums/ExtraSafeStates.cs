/*
 * Answer to the extra-safe prompt: not yet answered, use, or reject.
 */
namespace Lanmerio.Common.SafeEntrance.Enums;

public enum ExtraSafeStates
{
    NotAnswered,
    Use,
    Reject
}
