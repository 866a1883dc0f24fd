/*
 * Chat row that shows a single status line. It inflates its layout into itself at full width and
 * wrap-content height, and exposes the text view so callers can set the text.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using AndroidX.ConstraintLayout.Widget;

namespace Lanmerio.Android.SupportChat.Views;

public sealed class StatusView : ConstraintLayout, IChatContentView
{
    public StatusView(Context context) : base(context)
    {
        Inflate(context, Resource.Layout.support_chat_status_view, this);
        LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

        StatusTextView = this.RequireView<TextView>(Resource.Id.status_text);
    }

    public TextView StatusTextView { get; }
}
