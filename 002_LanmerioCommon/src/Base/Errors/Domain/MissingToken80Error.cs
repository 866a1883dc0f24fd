namespace Lanmerio.Common.Base.Errors.Domain
{
    /// <summary>
    /// No access token is stored.
    /// </summary>
    public class MissingToken80Error : DomainError { }
}
