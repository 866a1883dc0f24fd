using Android.Content;
using Android.Util;
using Android.Widget;

namespace Lanmerio.Android.Reviews
{
    /// <summary>
    /// The product's rating block: stars, the rating, the number of reviews and the buttons to see
    /// all reviews and to add one.
    /// </summary>
    public class ProductRateView : LinearLayout
    {
        public ProductRateView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;

            RatingView = new RatingStarsView(context);
            RatingText = new TextView(context);
            ReviewCountText = new TextView(context);
            ShowAllReviewsButton = new Button(context);
            AddReviewButton = new Button(context);
            AddView(RatingView);
            AddView(RatingText);
            AddView(ReviewCountText);
            AddView(ShowAllReviewsButton);
            AddView(AddReviewButton);
        }

        public RatingStarsView RatingView { get; }

        public TextView RatingText { get; }

        public TextView ReviewCountText { get; }

        public Button ShowAllReviewsButton { get; }

        public Button AddReviewButton { get; }

        /// <summary>
        /// Without reviews only the add button is shown, not the rating.
        /// </summary>
        public bool HasReviews
        {
            get => RatingView.Visibility == global::Android.Views.ViewStates.Visible;
            set
            {
                var visibility = value ? global::Android.Views.ViewStates.Visible : global::Android.Views.ViewStates.Gone;
                RatingView.Visibility = visibility;
                RatingText.Visibility = visibility;
                ReviewCountText.Visibility = visibility;
            }
        }
    }
}
