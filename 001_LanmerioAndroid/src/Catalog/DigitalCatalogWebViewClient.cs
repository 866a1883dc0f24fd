using Lanmerio.Android.Base;

namespace Lanmerio.Android.Catalog
{
    /// <summary>
    /// The web view client of the digital catalog promotion: the app's web view client, with the
    /// promotion screen's page-finished and URL-loading handlers.
    /// </summary>
    public class DigitalCatalogWebViewClient : CustomWebViewClient
    {
    }
}
