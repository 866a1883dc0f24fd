/*
 * Vertical layout that inflates the slider layout into itself and exposes its three parts (the
 * touch-listening container, the pager and the circle indicator) for the owner to wire up; this
 * class does not connect the indicator to the pager.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using AndroidX.ViewPager2.Widget;
using Lanmerio.Android.Common.UiUtils;
using Me.Relex.CircleIndicatorLib;

namespace Lanmerio.Android.Controls
{
    /// <summary>
    /// Banner slider: a pager inside a touch-listening container, with a dot indicator below.
    /// </summary>
    public class SliderView : LinearLayout
    {
        public SliderView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
            Inflate(context, Resource.Layout.slider_view, this);

            // The lookups rely on the inflated layout holding these ids; the null-forgiving
            // operator only silences the warning, so a missing view leaves its property null.
            TouchListener = FindViewById<TouchListenerViewGroup>(Resource.Id.sliderTouchListener)!;
            ViewPager = FindViewById<ViewPager2>(Resource.Id.sliderViewPager)!;
            Indicator = FindViewById<CircleIndicator>(Resource.Id.sliderIndicator)!;
        }

        public TouchListenerViewGroup TouchListener { get; }

        public ViewPager2 ViewPager { get; }

        public CircleIndicator Indicator { get; }
    }
}
