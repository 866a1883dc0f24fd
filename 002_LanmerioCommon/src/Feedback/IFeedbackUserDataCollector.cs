namespace Lanmerio.Common.Feedback;

/// <summary>
/// Collects the app and device facts that are attached to feedback reports.
/// </summary>
public interface IFeedbackUserDataCollector
{
    string InformationForFeedback { get; }
}
