using Lanmerio.Common.Base.Errors.Domain;

namespace Lanmerio.Common.Feedback;

/// <summary>
/// Feedback service rejected the request; Message holds the server's validation text.
/// </summary>
public class FeedbackError : DomainError
{
}
