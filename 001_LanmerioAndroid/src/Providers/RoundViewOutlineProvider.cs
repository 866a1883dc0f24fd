/*
 * Gives a view a rounded-rectangle outline with the fixed radius, sized to the view's measured
 * width and height; a null view gets none.
 */
using Android.Graphics;
using Android.Views;

namespace Lanmerio.Android.Providers;

public class RoundViewOutlineProvider : ViewOutlineProvider
{
    private readonly float _radius;

    public RoundViewOutlineProvider(float radius)
    {
        _radius = radius;
    }

    public override void GetOutline(View? view, Outline? outline)
    {
        if (view == null)
            return;

        outline?.SetRoundRect(0, 0, view.MeasuredWidth, view.MeasuredHeight, _radius);
    }
}
