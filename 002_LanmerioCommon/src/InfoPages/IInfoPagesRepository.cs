using System.Collections.Generic;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.InfoPages;

/// <summary>
/// Info pages, FAQ and tutorials, cached in memory after the first load.
/// </summary>
public interface IInfoPagesRepository
{
    Task<Result<Models.InfoPage, DomainError>> InfoPage(string slug);

    Task<Result<List<Models.InfoPage>, DomainError>> InfoPages();

    Task<Result<Models.FAQ, DomainError>> FAQ(FAQType type = FAQType.Default);

    Task<Result<List<Models.Tutorial>, DomainError>> Tutorials();
}
