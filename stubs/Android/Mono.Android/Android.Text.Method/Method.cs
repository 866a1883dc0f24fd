// Stand-in for the Android host (Mono.Android): Android.Text.Method, how a text view moves over its text.
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Text.Method
{
    [Register("android/text/method/MovementMethod")]
    public interface IMovementMethod : IJavaObject
    {
        bool CanSelectArbitrarily();

        void Initialize(TextView widget, ISpannable text);

        bool OnTouchEvent(TextView widget, ISpannable buffer, MotionEvent e);
    }

    [Register("android/text/method/BaseMovementMethod")]
    public class BaseMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public virtual bool CanSelectArbitrarily() => false;

        public virtual void Initialize(TextView widget, ISpannable text)
        {
        }

        public virtual bool OnTouchEvent(TextView widget, ISpannable buffer, MotionEvent e) => false;
    }

    /// <summary>
    /// Scrolls nothing here. Android's ScrollingMovementMethod scrolls the text view on touch and
    /// key events.
    /// </summary>
    [Register("android/text/method/ScrollingMovementMethod")]
    public class ScrollingMovementMethod : BaseMovementMethod
    {
    }

    [Register("android/text/method/LinkMovementMethod")]
    public class LinkMovementMethod : ScrollingMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();

        /// <summary>A touch's up on a link (a ClickableSpan) clicks it; its down is taken too.</summary>
        public override bool OnTouchEvent(TextView widget, ISpannable buffer, MotionEvent e)
        {
            if (e.ActionMasked != MotionEventActions.Up && e.ActionMasked != MotionEventActions.Down)
                return false;
            var layout = widget.Layout;
            var line = layout.GetLineForVertical((int)e.GetY() - widget.TotalPaddingTop + widget.ScrollY);
            var offset = layout.GetOffsetForHorizontal(line, e.GetX() - widget.TotalPaddingLeft + widget.ScrollX);
            var links = buffer.GetSpans(offset, offset, Java.Lang.Class.FromType(typeof(Style.ClickableSpan)));
            if (links.Length == 0)
                return false;
            if (e.ActionMasked == MotionEventActions.Up)
                ((Style.ClickableSpan)links[0]).OnClick(widget);
            return true;
        }
    }

    [Register("android/text/method/DigitsKeyListener")]
    public class DigitsKeyListener : Java.Lang.Object
    {
        /// <summary>
        /// The accepted characters are ignored here. Android's listener lets only those characters
        /// be typed.
        /// </summary>
        public static DigitsKeyListener GetInstance(string accepted) => new DigitsKeyListener();
    }
}
