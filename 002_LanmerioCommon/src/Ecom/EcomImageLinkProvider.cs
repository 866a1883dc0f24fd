/*
 * Builds image URLs as the current environment's ecom base URL followed by "/files/" and the image
 * id. The base URL is looked up on every call, so a change of environment affects the next link
 * built.
 */
using Lanmerio.Common.Networking;

namespace Lanmerio.Common.Ecom;

public class EcomImageLinkProvider : IEcomImageLinkProvider
{
    private readonly EcomBaseUrlProvider _baseUrlProvider;
    private readonly IEnvironmentManager _environmentManager;

    public EcomImageLinkProvider(EcomBaseUrlProvider baseUrlProvider, IEnvironmentManager environmentManager)
    {
        _baseUrlProvider = baseUrlProvider;
        _environmentManager = environmentManager;
    }

    /// <summary>
    /// A null id yields null. For example, id 42 gives "{base}/files/42".
    /// </summary>
    public string BuildLink(long? imageId)
    {
        if (imageId == null)
        {
            return null;
        }

        var baseUrl = _baseUrlProvider.BaseUrlForEnvironment(_environmentManager.CurrentEnvironment);
        return $"{baseUrl}/files/{imageId}";
    }

    /// <summary>
    /// Unlike the numeric overload, a null or empty id yields an empty string, not null.
    /// </summary>
    public string BuildLink(string imageId)
    {
        if (string.IsNullOrEmpty(imageId))
        {
            return string.Empty;
        }

        return _baseUrlProvider.BaseUrlForEnvironment(_environmentManager.CurrentEnvironment) + "/files/" + imageId;
    }
}
