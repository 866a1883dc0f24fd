namespace Lanmerio.Common.Base.Errors.Domain
{
    /// <summary>
    /// The request was cancelled.
    /// </summary>
    public class CancellationError : DomainError { }
}
