namespace Lanmerio.Common.Base.Errors.Domain
{
    /// <summary>
    /// The service answered without the data asked for.
    /// </summary>
    public class NoDataError : DomainError { }
}
