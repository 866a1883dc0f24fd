/*
 * A banner that shows a UserNotificationBanner's HTML text. For soft-update banners only, it also
 * shows a chevron and reports taps on the whole banner through OnSoftUpdateClicked. Bind returns
 * an IDisposable that removes that click handler when disposed, so the caller owns the
 * subscription.
 */
using System;
using System.Reactive.Disposables;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Util;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Text;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Home;

namespace Lanmerio.Android.Controls
{
    public class UserNotificationBannerView : ConstraintLayout
    {
        readonly TextView _textView;
        readonly ImageView _rightChevron;

        public UserNotificationBannerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            View rootView = Inflate(context, Resource.Layout.user_notification_banner_layout, this);

            // A missing child view fails at construction instead of later during binding.
            if (rootView?.FindViewById<TextView>(Resource.Id.user_notification_banner_text) is not { } textView)
                throw new Resources.NotFoundException();
            _textView = textView;

            if (rootView?.FindViewById<ImageView>(Resource.Id.rightChevron) is not { } rightChevron)
                throw new Resources.NotFoundException();
            _rightChevron = rightChevron;
            // Invisible rather than Gone keeps the chevron's space, so the text lays out the same
            // with or without it.
            _rightChevron.Visibility = ViewStates.Invisible;
        }
        
        public IDisposable Bind(UserNotificationBanner banner)
        {
            CompositeDisposable disposable = new();
            // A null banner still yields a disposable, so callers can always dispose the result
            // without a check.
            if (banner == null) return disposable;

            Setup(banner).AddTo(disposable);
            return disposable;
        }

        IDisposable Setup(UserNotificationBanner banner)
        {
            // Legacy mode parses the banner's HTML into styled text for the label.
            _textView.TextFormatted = HtmlCompat.FromHtml(banner.HtmlText, HtmlCompat.FromHtmlModeLegacy);

            if (!banner.IsSoftUpdate)
                return Disposable.Empty;

            _rightChevron.Visibility = ViewStates.Visible;

            // Disposing this delegate runs the second lambda, which detaches the handler from
            // Click.
            var clickHandler = new EBind.DisposableDelegate<EventHandler>(
                (_, _) => banner.OnSoftUpdateClicked?.Invoke(),
                handler => Click -= handler);
            Click += clickHandler;

            return clickHandler;
        }
    }
}
