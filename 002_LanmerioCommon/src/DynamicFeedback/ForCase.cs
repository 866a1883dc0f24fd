namespace Lanmerio.Common.DynamicFeedback;

/// <summary>
/// Where the feedback form was opened from; it picks the topic, the autofilled fields and the way
/// back. The Android price checker passes PriceChecker as the int 1.
/// </summary>
public enum ForCase
{
    SocialStatus,
    PriceChecker,
    Chatbot
}
