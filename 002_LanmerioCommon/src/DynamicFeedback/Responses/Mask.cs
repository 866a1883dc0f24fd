namespace Lanmerio.Common.DynamicFeedback.Responses
{
    /// <summary>
    /// Input mask of a feedback field, read from its member name.
    /// </summary>
    public enum Mask
    {
        PhoneMask,
        EmailMask
    }
}
