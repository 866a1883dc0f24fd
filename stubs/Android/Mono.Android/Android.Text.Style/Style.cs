// Stand-in for the Android host (Mono.Android): Android.Text.Style, the spans a styled text carries. A
// span keeps what it was made with; ClickableSpan's OnClick is what a tap on it runs.
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;

namespace Android.Text.Style
{
    [Register("android/text/style/CharacterStyle")]
    public abstract class CharacterStyle : Java.Lang.Object
    {
        public abstract void UpdateDrawState(TextPaint tp);
    }

    [Register("android/text/style/MetricAffectingSpan")]
    public abstract class MetricAffectingSpan : CharacterStyle
    {
        public abstract void UpdateMeasureState(TextPaint textPaint);
    }

    [Register("android/text/style/ClickableSpan")]
    public abstract class ClickableSpan : CharacterStyle
    {
        public abstract void OnClick(View widget);

        /// <summary>
        /// Android also sets the paint's colour to its link colour here. This stub only underlines.
        /// </summary>
        public override void UpdateDrawState(TextPaint ds) => ds.UnderlineText = true;
    }

    [Register("android/text/style/URLSpan")]
    public class URLSpan : ClickableSpan
    {
        public URLSpan(string url) => URL = url;

        public virtual string URL { get; }

        /// <summary>Opens the address, as Android does with an ACTION_VIEW intent.</summary>
        public override void OnClick(View widget) =>
            widget.Context.StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(URL)));
    }

    [Register("android/text/style/ForegroundColorSpan")]
    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Color color) => ForegroundColor = color;

        public Color ForegroundColor { get; }

        public override void UpdateDrawState(TextPaint tp) => tp.Color = ForegroundColor;
    }

    [Register("android/text/style/BackgroundColorSpan")]
    public class BackgroundColorSpan : CharacterStyle
    {
        public BackgroundColorSpan(Color color) => BackgroundColor = color;

        public Color BackgroundColor { get; }

        public override void UpdateDrawState(TextPaint tp) => tp.BgColor = BackgroundColor;
    }

    [Register("android/text/style/StyleSpan")]
    public class StyleSpan : MetricAffectingSpan
    {
        public StyleSpan(TypefaceStyle style) => Style = style;

        public TypefaceStyle Style { get; }

        /// <summary>
        /// Leaves the paint as it is here. Android applies the bold or italic style to the
        /// typeface.
        /// </summary>
        public override void UpdateDrawState(TextPaint ds)
        {
        }

        public override void UpdateMeasureState(TextPaint paint)
        {
        }
    }

    [Register("android/text/style/TypefaceSpan")]
    public class TypefaceSpan : MetricAffectingSpan
    {
        public TypefaceSpan(string family) => Family = family;

        public TypefaceSpan(Typeface typeface) => Typeface = typeface;

        public string Family { get; }

        public Typeface Typeface { get; }

        public override void UpdateDrawState(TextPaint ds) => ds.SetTypeface(Typeface);

        public override void UpdateMeasureState(TextPaint paint) => paint.SetTypeface(Typeface);
    }

    [Register("android/text/style/TextAppearanceSpan")]
    public class TextAppearanceSpan : MetricAffectingSpan
    {
        public TextAppearanceSpan(Android.Content.Context context, int appearance) => Appearance = appearance;

        public int Appearance { get; }

        public override void UpdateDrawState(TextPaint ds)
        {
        }

        public override void UpdateMeasureState(TextPaint paint)
        {
        }
    }

    [Register("android/text/style/AbsoluteSizeSpan")]
    public class AbsoluteSizeSpan : MetricAffectingSpan
    {
        /// <summary>
        /// The dip flag is ignored here. Android scales the size by the screen density when it is
        /// true.
        /// </summary>
        public AbsoluteSizeSpan(int size, bool dip) => Size = size;

        public int Size { get; }

        public override void UpdateDrawState(TextPaint ds) => ds.TextSize = Size;

        public override void UpdateMeasureState(TextPaint paint) => paint.TextSize = Size;
    }

    [Register("android/text/style/UnderlineSpan")]
    public class UnderlineSpan : CharacterStyle
    {
        public override void UpdateDrawState(TextPaint ds) => ds.UnderlineText = true;
    }

    [Register("android/text/style/StrikethroughSpan")]
    public class StrikethroughSpan : CharacterStyle
    {
        /// <summary>
        /// Leaves the paint as it is here. Android turns on strike-through text.
        /// </summary>
        public override void UpdateDrawState(TextPaint ds)
        {
        }
    }

    [Register("android/text/style/ImageSpan")]
    public class ImageSpan : Java.Lang.Object
    {
        public ImageSpan(Drawable drawable) => Drawable = drawable;

        /// <summary>
        /// The vertical alignment is dropped here. Android keeps it and uses it to place the image.
        /// </summary>
        public ImageSpan(Drawable drawable, SpanAlign verticalAlignment) => Drawable = drawable;

        public ImageSpan(Android.Content.Context context, int resourceId) => Drawable = new ResourceDrawable(resourceId);

        public ImageSpan(Android.Content.Context context, int resourceId, SpanAlign verticalAlignment) => Drawable = new ResourceDrawable(resourceId);

        public Drawable Drawable { get; }
    }

    public enum SpanAlign
    {
        Bottom = 0,
        Baseline = 1,
        Center = 2,
    }
}
