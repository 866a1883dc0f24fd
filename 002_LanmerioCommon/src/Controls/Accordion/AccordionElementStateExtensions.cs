namespace Lanmerio.Common.Controls.Accordion;

public static class AccordionElementStateExtensions
{
    /// <summary>
    /// Makes the block available or not. An available block keeps its current open or applied
    /// state and otherwise starts inactive; an unavailable one is shown disabled.
    /// </summary>
    public static void SetState(ref this AccordionElementState state, bool enabled)
    {
        state = enabled
            ? state.IsEnabled() ? state : AccordionElementState.Inactive
            : AccordionElementState.Disabled;
    }

    /// <summary>
    /// True for the states in which the user can use the block.
    /// </summary>
    public static bool IsEnabled(this AccordionElementState state)
    {
        return state is AccordionElementState.Inactive or AccordionElementState.Active or AccordionElementState.Expanded;
    }
}
