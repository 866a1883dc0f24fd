namespace Lanmerio.Common.SafeEntrance.Enums;

/// <summary>
/// State of the PIN entry field: empty, filled or showing an error. The view models name a filled
/// slot Entered, the PIN pad draws Default, Full and Error: those are the same three states.
/// </summary>
public enum CodeStates
{
    Empty,
    Field,
    Error,
    Entered = Field,
    Default = Empty,
    Full = Field
}
