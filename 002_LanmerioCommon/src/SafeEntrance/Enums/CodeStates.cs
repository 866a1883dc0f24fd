namespace Lanmerio.Common.SafeEntrance.Enums;

/// <summary>
/// State of the PIN entry field: empty, filled or showing an error.
/// </summary>
public enum CodeStates
{
    Empty,
    Field,
    Error
}
