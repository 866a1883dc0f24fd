/*
 * Copies the title and the image URL from the navigation parameter into read-only properties once,
 * at construction. The values shown by one screen instance therefore never change.
 */
using Lanmerio.Common.Base;

namespace Lanmerio.Common.Common.ImagePreview;

/// <summary>
/// Full-screen preview of an image URL under a title.
/// </summary>
public class ImagePreviewViewModel : ScreenViewModel
{
    public ImagePreviewViewModel(Parameter parameter)
    {
        Title = parameter.Title;
        ImageUrl = parameter.ImageUrl;
    }

    public string Title { get; }

    public string ImageUrl { get; }

    /// <summary>
    /// Immutable input that the opening screen passes in.
    /// </summary>
    public sealed class Parameter
    {
        public string Title { get; }

        public string ImageUrl { get; }

        public Parameter(string title, string imageUrl)
        {
            Title = title;
            ImageUrl = imageUrl;
        }
    }
}
