/*
 * Builds a link string from an image id, given as a nullable long or a string.
 */
namespace Lanmerio.Common.Ecom
{
    public interface IEcomImageLinkProvider
    {
        string BuildLink(long? imageId);

        string BuildLink(string imageId);
    }
}
