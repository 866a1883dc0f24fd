/*
 * Fills one review row from a Review and reports taps through two events: the text raises
 * ShowMoreTappedEvent with the review, a thumbnail raises ThumbnailTappedEvent with every image
 * URL and that photo's index. The same view can be set up again, but ClearSubscriptions should
 * come first, since each Setup adds another text click handler.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using Android.Content;
using Android.Util;
using Android.Widget;
using Lanmerio.Common.Ecom.Reviews.Model;

namespace Lanmerio.Android.Reviews
{
    /// <summary>
    /// One review: author, date, stars and text, and the photos as thumbnails. A tap on the text
    /// asks for the whole review, a tap on a photo for the photo viewer.
    /// </summary>
    public class ReviewView : LinearLayout
    {
        public enum Mode
        {
            Full,
            CompactPreviewCarousel
        }

        /// <summary>
        /// In compact mode a longer text is cut to its first 150 characters plus an ellipsis, so
        /// 200 characters show as 151; a text of exactly 150 stays whole.
        /// </summary>
        private const int CompactTextLength = 150;

        private readonly TextView _userName;
        private readonly TextView _date;
        private readonly RatingStarsView _rating;
        private readonly TextView _text;
        private readonly LinearLayout _thumbnails;
        /// <summary>
        /// Holds the removal of the text click handler and is also handed to each Setup caller's
        /// disposable, so either side can detach it.
        /// </summary>
        private CompositeDisposable _subscriptions = new CompositeDisposable();

        public ReviewView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;

            _userName = new TextView(context);
            _date = new TextView(context);
            _rating = new RatingStarsView(context);
            _text = new TextView(context);
            _thumbnails = new LinearLayout(context) { Orientation = Orientation.Horizontal };
            AddView(_userName);
            AddView(_date);
            AddView(_rating);
            AddView(_text);
            AddView(_thumbnails);
        }

        public event Action<Review> ShowMoreTappedEvent;

        public event Action<string[], int> ThumbnailTappedEvent;

        /// <summary>
        /// The compact mode cuts a long text; tapping it asks for the whole review.
        /// </summary>
        public void Setup(Review review, Mode mode, CompositeDisposable disposable)
        {
            _userName.Text = review.UserName;
            _date.Text = review.CreatedAt.ToString("dd.MM.yyyy");
            _rating.SetupReadOnly(review.Rate, 16f, 2f, 5);
            // A null text shows as empty and is never cut.
            var text = review.Text ?? string.Empty;
            _text.Text = mode == Mode.CompactPreviewCarousel && text.Length > CompactTextLength
                ? text.Substring(0, CompactTextLength) + "…"
                : text;

            EventHandler onTextClick = (_, _) => ShowMoreTappedEvent?.Invoke(review);
            _text.Click += onTextClick;
            _subscriptions.Add(Disposable.Create(() => _text.Click -= onTextClick));

            // Old thumbnails leave together with their click handlers, so the strip holds only
            // this review's photos.
            _thumbnails.RemoveAllViews();
            var urls = review.Images.Select(i => i.Url).ToArray();
            for (var i = 0; i < review.Images.Count; i++)
            {
                // The loop variable is copied so each handler reports its own position, e.g. the
                // third photo reports 2.
                var index = i;
                var thumbnail = new ImageView(Context) { ContentDescription = review.Images[i].ThumbnailUrl ?? review.Images[i].Url };
                thumbnail.Click += (_, _) => ThumbnailTappedEvent?.Invoke(urls, index);
                _thumbnails.AddView(thumbnail);
            }

            disposable.Add(_subscriptions);
        }

        /// <summary>
        /// Drops the handlers the previous Setup added.
        /// </summary>
        public void ClearSubscriptions()
        {
            _subscriptions.Dispose();
            // A fresh container lets the next Setup register again.
            _subscriptions = new CompositeDisposable();
        }
    }
}
