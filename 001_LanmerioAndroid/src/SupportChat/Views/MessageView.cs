/*
 * Renders one chat message bubble with text, an optional image loaded through Glide, and a
 * timestamp. The constructor inflates the layout, caches its child views, reads the bubble's
 * corner radius and anchors the bubble to the start or end edge. Bind fills in text, timestamp and
 * image for any message. The outgoing overload also recolors the bubble and adds live bindings for
 * the error icon, the corner shape and the resend click, which the caller disposes. The view is
 * its own Glide listener, so load results update the loading caption.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using AndroidX.Core.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.SupportChat.ItemViewModels;
using AndroidX.ConstraintLayout.Widget;
using Bumptech.Glide.Load.Engine;
using Bumptech.Glide.Request;
using Bumptech.Glide.Request.Target;
using DryIoc;
using AndroidX.CardView.Widget;

namespace Lanmerio.Android.SupportChat.Views;

public sealed class MessageView : ConstraintLayout, IChatContentView, IRequestListener
{
    private const int CORNER_RADIUS = 16;

    public MessageView(Context context, Alignment alignment, int xMarginFromEdge = 0) : base(context)
    {
        Inflate(context, Resource.Layout.support_chat_message_view, this);
        LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

        MessageTextView = this.RequireView<TextView>(Resource.Id.message_text);
        MessageImageView = this.RequireView<ImageView>(Resource.Id.message_image);
        MessageImageLoadingText = this.RequireView<TextView>(Resource.Id.image_loading_text);
        MessageImageContainer = this.RequireView<CardView>(Resource.Id.message_image_container);
        TimestampTextView = this.RequireView<TextView>(Resource.Id.timestamp);
        TimestampAtBackground = this.RequireView<TextView>(Resource.Id.timestamp_close);
        TimestampBackgroundContainer = this.RequireView<View>(Resource.Id.timestamp_background_container);
        MessageContainer = this.RequireView<ViewGroup>(Resource.Id.message_container);
        // The layout's background must be a GradientDrawable, because the corner and color changes
        // below are applied to it.
        MessageBackground = (GradientDrawable)MessageContainer.Background ?? throw new NullReferenceException(nameof(MessageContainer.Background));
        MessageContainerLayoutParams = (LayoutParams)(MessageContainer.LayoutParameters ?? throw new NullReferenceException(nameof(MessageContainer.LayoutParameters)));
        // GetCornerRadii exists only from API 24, so older devices fall back to 16dp. On newer
        // devices the first nonzero radius from the layout is used, and First throws if every
        // corner is zero.
        if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
        {
            CornerRadiiValue = (MessageBackground.GetCornerRadii() ?? throw new NullReferenceException(nameof(MessageBackground.GetCornerRadii))).First(x => x != 0);
        }
        else
        {
            CornerRadiiValue = Converter.DpToPx(CORNER_RADIUS);
        }
        ErrorImageView = RequireViewExtensions.RequireView<ImageView>(this, Resource.Id.error_image);

        // Left bubbles are constrained to the parent's start and all others to its end, with the
        // margin converted from dp to pixels.
        if (alignment == Alignment.Left)
        {
            MessageContainerLayoutParams.StartToStart = LayoutParams.ParentId;
            MessageContainerLayoutParams.MarginStart = Converter.DpToPx(xMarginFromEdge);
        }
        else
        {
            MessageContainerLayoutParams.EndToEnd = LayoutParams.ParentId;
            MessageContainerLayoutParams.MarginEnd = Converter.DpToPx(xMarginFromEdge);
        }
    }

    public TextView MessageTextView { get; }

    public ImageView MessageImageView { get; }

    public TextView MessageImageLoadingText { get; }

    public CardView MessageImageContainer { get; }

    public TextView TimestampTextView { get; }

    public TextView TimestampAtBackground { get; }

    public View TimestampBackgroundContainer { get; }

    public GradientDrawable MessageBackground { get; set; }

    public ViewGroup MessageContainer { get; }

    public LayoutParams MessageContainerLayoutParams { get; }

    public ImageView ErrorImageView { get; set; }

    public float CornerRadiiValue { get; }

    public int ReceivedMessageBackgroundArgbColor => ContextCompat.GetColor(Context!, Resource.Color.accent);

    public void SetMessageLayout(MessageLayoutType layout, OutgoingMessageViewModel message)
    {
        // Picks which corners stay rounded for the bubble's place in a run. Single and Last square
        // only the bottom-right corner, First squares both right corners, and Middle squares only
        // the top-right. Any other value throws.
        switch (layout)
        {
            case MessageLayoutType.Single:
            case MessageLayoutType.Last:
                SetCornersRounded(true, true, false, true);
                break;
            case MessageLayoutType.First:
                SetCornersRounded(true, false, false, true);
                break;
            case MessageLayoutType.Middle:
                SetCornersRounded(true, false, true, true);
                break;
            default:
                throw new NotImplementedException();
        }
    }

    public void SetCornersRounded(bool topLeft, bool topRight, bool bottomRight, bool bottomLeft)
    {
        var radius = CornerRadiiValue;
        // Mutate gives this view its own drawable state, so changing the radii does not alter
        // other views whose background came from the same resource.
        var drawable = (GradientDrawable)((Drawable)MessageBackground).Mutate();
        // The array holds eight values, an x and a y radius per corner, clockwise from top-left.
        // With a radius of 16 and only topLeft set, the array is 16,16,0,0,0,0,0,0.
        drawable.SetCornerRadii(new[]
        {
            (topLeft ? radius : 0), (topLeft ? radius : 0),
            (topRight ? radius : 0), (topRight ? radius : 0),
            (bottomRight ? radius : 0), (bottomRight ? radius : 0),
            (bottomLeft ? radius : 0), (bottomLeft ? radius : 0)
        });

        MessageBackground = drawable;
    }

    public void Bind(BaseMessageViewModel message)
    {
        // True when the message has text. It decides whether the text and the inline timestamp
        // show, or the timestamp moves onto its own background.
        var textIsEmpty = !string.IsNullOrEmpty(message.MessageText);

        if (textIsEmpty)
        {
            MessageTextView.SetLinkedHtml(message.MessageText, _ => { });
        }
        else
        {
            MessageTextView.Text = "";
        }

        MessageTextView.Visibility = textIsEmpty.ToVisibility();
        // Both timestamp views get the same text. The inline timestamp and the background
        // container take opposite visibility, so an image-only message still carries a time.
        TimestampAtBackground.Text = TimestampTextView.Text = message.MessageTime;
        TimestampTextView.Visibility = textIsEmpty.ToVisibility();
        TimestampBackgroundContainer.Visibility = (!textIsEmpty).ToVisibility();

        if (!string.IsNullOrEmpty(message.AttachmentUrl) && message.IsImage)
        {
            MessageContainerLayoutParams.MatchConstraintMaxWidth = 0;
            MessageImageView.FromUrlWithListener(message.AttachmentUrl!, this);
            // The caption is LoadingImageText followed by the URL, and OnLoadFailed relies on this
            // prefix to recover the URL.
            MessageImageLoadingText.Text = BaseMessageViewModel.LoadingImageText + message.AttachmentUrl;
            MessageImageLoadingText.Visibility = ViewStates.Visible;
        }
        else
        {
            MessageContainerLayoutParams.MatchConstraintMaxWidth = LayoutParams.WrapContent;
            // Clearing cancels any earlier Glide load into this image view, so an image from a
            // previous binding is not shown on a text-only message.
            Bumptech.Glide.Glide.With(MessageImageView).Clear(MessageImageView);
            MessageImageLoadingText.Text = "";
            MessageImageLoadingText.Visibility = ViewStates.Gone;
        }
    }

    public void Bind(OutgoingMessageViewModel message, ICollection<IDisposable> disposables)
    {
        Bind(message);

        // Image-only outgoing messages get the accent color and messages with text get white, on a
        // mutated copy as in SetCornersRounded.
        var drawable = (GradientDrawable)((Drawable)MessageBackground).Mutate();
        drawable.SetColor(ContextCompat.GetColor(
            Context!,
            string.IsNullOrEmpty(message.MessageText)
                ? Resource.Color.accent
                : Resource.Color.white
        ));
        MessageBackground = drawable;

        // These bindings stay live after Bind returns, updating the error icon and the corners
        // when the status or layout changes. They end when the caller disposes the collection.
        new EBind.EBinding()
            .Add(() => ErrorImageView!.Visibility == Converter.BoolToVisible(message.Status == OutgoingMessageViewModel.MessageSendStatus.Error))
            .Add(() => SetMessageLayout(message.Layout, message))
            .Add(ErrorImageView!, nameof(ErrorImageView.Click), () => message.ResendCommand.Trigger())
            .AddTo(disposables);
    }

    public bool OnLoadFailed(GlideException? p0, Java.Lang.Object? p1, ITarget? p2, bool p3)
    {
        var originalText = MessageImageLoadingText.Text;
        // The caption is rewritten only when it is longer than the prefix, meaning a URL follows
        // it. LoadingImageText plus url becomes CantDisplayImageText plus url.
        if (originalText?.Length > BaseMessageViewModel.LoadingImageText.Length)
        {
            var urlText = originalText.Substring(BaseMessageViewModel.LoadingImageText.Length);
            MessageImageLoadingText.Text = BaseMessageViewModel.CantDisplayImageText + urlText;
        }
        // Returning false lets Glide continue with its own failure handling for the target.
        return false;
    }

    public bool OnResourceReady(Java.Lang.Object? p0, Java.Lang.Object? p1, ITarget? p2, Bumptech.Glide.Load.DataSource? p3, bool p4)
    {
        MessageImageLoadingText.Visibility = ViewStates.Gone;
        // Returning false lets Glide set the loaded image on the target itself.
        return false;
    }

    public enum Alignment
    {
        Left,
        Right
    }
}
