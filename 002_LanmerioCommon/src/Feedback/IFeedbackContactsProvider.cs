namespace Lanmerio.Common.Feedback;

/// <summary>
/// Contact details of the support line.
/// </summary>
public interface IFeedbackContactsProvider
{
    string Phone { get; }
}
