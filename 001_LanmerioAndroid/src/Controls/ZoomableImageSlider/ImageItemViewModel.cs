/*
 * Holds the image URL for one page of the zoomable slider.
 */
namespace Lanmerio.Android.Controls.ZoomableImageSlider
{
    public class ImageItemViewModel
    {
        public string ImageUrl { get; }

        public ImageItemViewModel(string imageUrl)
        {
            ImageUrl = imageUrl;
        }
    }
}
