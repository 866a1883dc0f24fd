/*
 * Decides whether to handle a link, handles it, and reports whether navigation is in progress.
 */
using System.Threading.Tasks;

namespace Lanmerio.Common.UniversalLinks;

public interface IUniversalLinksService {

    Task HandleLink(string link);
    bool ShouldHandleLink(string link);
    bool IsNavigating { get; }
}
