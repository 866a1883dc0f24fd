/*
 * Vertical box marked clickable, so the whole box takes taps, with a title label stacked above a
 * description label; both labels start empty and are exposed for the owner to fill.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Lanmerio.Android.LoyaltyProgram
{
    /// <summary>
    /// A tappable box with a title and a description.
    /// </summary>
    public class LoyaltyInfoBoxView : LinearLayout
    {
        public LoyaltyInfoBoxView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
            Clickable = true;

            TitleLabel = new TextView(context);
            DescriptionLabel = new TextView(context);
            AddView(TitleLabel);
            AddView(DescriptionLabel);
        }

        public TextView TitleLabel { get; }

        public TextView DescriptionLabel { get; }
    }
}
