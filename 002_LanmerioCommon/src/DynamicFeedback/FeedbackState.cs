namespace Lanmerio.Common.DynamicFeedback;

/// <summary>
/// How the feedback form opens: with the category and topic pickers, or straight to the fields.
/// </summary>
public enum FeedbackState
{
    WithTopicAndCategory,
    WithoutTopicAndCategory,
    MAINPAGE = WithTopicAndCategory,
    FEEDBACKPAGE = WithoutTopicAndCategory
}
