namespace Lanmerio.Common.Base.Errors.Domain
{
    /// <summary>
    /// No other error matches.
    /// </summary>
    public class UnknownError : DomainError { }
}
