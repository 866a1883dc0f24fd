using Lanmerio.Common.Base.Errors.Domain;

namespace Lanmerio.Common.Base.Errors
{
    /// <summary>
    /// Turns a domain error into the title and description that a screen shows.
    /// </summary>
    public interface IErrorTranslator
    {
        (string Title, string Description) Translate(DomainError error);
    }
}
