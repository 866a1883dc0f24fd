namespace Lanmerio.Common.Ecom.ProducModels.Filters
{
    /// <summary>
    /// A filter whose selection requires another one (RedirectFrom leads to RedirectTo).
    /// </summary>
    public sealed class RequestRedirect
    {
        public RequestRedirect(string redirectFrom, string redirectTo)
        {
            RedirectFrom = redirectFrom;
            RedirectTo = redirectTo;
        }

        public string RedirectFrom { get; }

        public string RedirectTo { get; }
    }
}
