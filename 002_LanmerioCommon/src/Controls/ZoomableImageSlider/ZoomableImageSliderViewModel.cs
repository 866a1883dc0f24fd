using Lanmerio.Common.Base;

namespace Lanmerio.Common.Controls.ZoomableImageSlider;

/// <summary>
/// Screen of the full-screen image slider; the images are handed to the view directly, so the
/// screen keeps no state of its own.
/// </summary>
public class ZoomableImageSliderViewModel : ScreenViewModel
{
}
