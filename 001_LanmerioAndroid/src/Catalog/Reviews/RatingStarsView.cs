using Android.Content;
using Android.Util;
using Android.Widget;

namespace Lanmerio.Android.Reviews
{
    /// <summary>
    /// Rating stars that only show a value.
    /// </summary>
    public class RatingStarsView : RatingBar
    {
        public RatingStarsView(Context context) : base(context)
        {
        }

        public RatingStarsView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Shows the rating on the given number of stars; star size and spacing are in dp.
        /// </summary>
        public void SetupReadOnly(double rating, float starSize, float spacing, int starsCount)
        {
            Enabled = false;
            NumStars = starsCount;
            StepSize = 0.1f;
            Rating = (float)rating;
        }
    }
}
