using Android.Graphics;
using Android.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Load.Resource.Bitmap;
using Bumptech.Glide.Load.Resource.Drawable;
using Bumptech.Glide.Request;
using Com.Google.Zxing;

namespace Lanmerio.Android.Extensions;

/// <summary>
/// Image loading by URL through Glide, and barcode images.
/// </summary>
public static class ImageViewExtensions
{
    private const int Pdf417Width = 1200;
    private const int Pdf417Height = 400;

    /// <summary>
    /// Loads the image into the view; an animated one fades in once loaded.
    /// </summary>
    public static void FromUrl(this ImageView imageView, string url, bool animated = false)
    {
        var request = Glide.With(imageView.Context).Load(url);
        if (animated)
        {
            request = request.Transition(DrawableTransitionOptions.WithCrossFade());
        }

        request.Into(imageView);
    }

    public static void FromUrlAnimated(this ImageView imageView, string url)
    {
        imageView.FromUrl(url, true);
    }

    /// <summary>
    /// Large images are decoded at most at the view's size, to save memory.
    /// </summary>
    public static void FromUrlDownsample(this ImageView imageView, string url)
    {
        Glide.With(imageView.Context).Load(url)
            .Apply(RequestOptions.DownsampleOf(DownsampleStrategy.AtMost))
            .Into(imageView);
    }

    /// <summary>
    /// The listener hears whether the image loaded or failed.
    /// </summary>
    public static void FromUrlWithListener(this ImageView imageView, string url, IRequestListener listener)
    {
        Glide.With(imageView.Context).Load(url)
            .Listener(listener)
            .Into(imageView);
    }

    /// <summary>
    /// The placeholder shows while loading and stays when the image can't be loaded.
    /// </summary>
    public static void FromUrlWithPlaceholder(this ImageView imageView, string url, int placeholderResId)
    {
        Glide.With(imageView.Context).Load(url)
            .Apply(RequestOptions.PlaceholderOf(placeholderResId).Error(placeholderResId))
            .Into(imageView);
    }

    /// <summary>
    /// Draws the code as a PDF417 barcode, black on white.
    /// </summary>
    public static void SetPDF417Code(this ImageView imageView, string code)
    {
        var matrix = new MultiFormatWriter().Encode(code, BarcodeFormat.Pdf417, Pdf417Width, Pdf417Height);
        var bitmap = Bitmap.CreateBitmap(matrix.Width, matrix.Height, Bitmap.Config.Argb8888);
        for (var x = 0; x < matrix.Width; x++)
        {
            for (var y = 0; y < matrix.Height; y++)
            {
                bitmap.SetPixel(x, y, matrix.Get(x, y) ? Color.Black : Color.White);
            }
        }

        imageView.SetImageBitmap(bitmap);
    }
}
