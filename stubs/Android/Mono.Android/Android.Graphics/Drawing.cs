// Stand-in for the Android host (Mono.Android): Android.Graphics drawing types. There is no screen on this
// host: a canvas records nothing, a bitmap keeps its size and config, paints keep what is set.
using System;
using Android.Runtime;

namespace Android.Graphics
{
    [Register("android/graphics/Canvas")]
    public class Canvas : Java.Lang.Object
    {
        public Canvas()
        {
        }

        public Canvas(Bitmap bitmap) => Bitmap = bitmap;

        public Bitmap Bitmap { get; private set; }

        public int Width => Bitmap?.Width ?? 0;

        public int Height => Bitmap?.Height ?? 0;

        public void SetBitmap(Bitmap bitmap) => Bitmap = bitmap;

        /// <summary>
        /// Always 1 here, and Restore undoes nothing, as no save stack or transform is kept.
        /// </summary>
        public int Save() => 1;

        public void Restore()
        {
        }

        public void Translate(float dx, float dy)
        {
        }

        public void Scale(float sx, float sy)
        {
        }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
        }

        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
        {
        }

        public void DrawBitmap(Bitmap bitmap, Rect src, RectF dst, Paint paint)
        {
        }

        public void DrawPath(Path path, Paint paint)
        {
        }

        public void DrawCircle(float cx, float cy, float radius, Paint paint)
        {
        }

        public void DrawRect(RectF rect, Paint paint)
        {
        }

        public void DrawRect(Rect r, Paint paint)
        {
        }

        public void DrawRect(float left, float top, float right, float bottom, Paint paint)
        {
        }
    }

    [Register("android/graphics/Paint")]
    public class Paint : Java.Lang.Object
    {
        public Paint()
        {
        }

        public Paint(PaintFlags flags) => Flags = flags;

        public PaintFlags Flags { get; set; }

        public Color Color { get; set; } = Color.Black;

        /// <summary>
        /// Kept apart from Color here; in Android, setting Alpha changes the alpha byte of Color.
        /// </summary>
        public int Alpha { get; set; } = 255;

        /// <summary>
        /// Independent of Flags here, whereas Android sets and reads the AntiAlias bit of the
        /// flags.
        /// </summary>
        public bool AntiAlias { get; set; }

        public float StrokeWidth { get; set; }

        public float TextSize { get; set; } = 12f;

        public Typeface Typeface { get; private set; }

        public Shader Shader { get; set; }

        public Style PaintStyle { get; private set; } = Style.Fill;

        public void SetStyle(Style style) => PaintStyle = style;

        public Typeface SetTypeface(Typeface typeface) => Typeface = typeface;

        [Register("android/graphics/Paint$Style")]
        public sealed class Style : Java.Lang.Object
        {
            private readonly string _name;

            private Style(string name) => _name = name;

            public static Style Fill { get; } = new Style("FILL");

            public static Style Stroke { get; } = new Style("STROKE");

            public override string ToString() => _name;
        }
    }

    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        FilterBitmap = 2,
        Dither = 4,
        UnderlineText = 8,
        StrikeThruText = 16,
        FakeBoldText = 32,
    }

    [Register("android/graphics/Shader")]
    public class Shader : Java.Lang.Object
    {
    }

    [Register("android/graphics/Xfermode")]
    public class Xfermode : Java.Lang.Object
    {
    }

    [Register("android/graphics/PorterDuffXfermode")]
    public class PorterDuffXfermode : Xfermode
    {
        public PorterDuffXfermode(PorterDuff.Mode mode)
        {
        }
    }

    [Register("android/graphics/PorterDuff")]
    public class PorterDuff : Java.Lang.Object
    {
        [Register("android/graphics/PorterDuff$Mode")]
        public sealed class Mode : Java.Lang.Object
        {
            public static Mode Clear { get; } = new Mode();
        }
    }

    [Register("android/graphics/Typeface")]
    public class Typeface : Java.Lang.Object
    {
        private Typeface(TypefaceStyle style) => Style = style;

        public static Typeface Default { get; } = new Typeface(TypefaceStyle.Normal);

        public static Typeface DefaultBold { get; } = new Typeface(TypefaceStyle.Bold);

        public TypefaceStyle Style { get; }

        /// <summary>
        /// The family or family name is ignored; only the style is kept.
        /// </summary>
        public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(style);

        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(style);
    }

    [Flags]
    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3,
    }

    [Register("android/graphics/Bitmap")]
    public sealed class Bitmap : Java.Lang.Object
    {
        private Bitmap(int width, int height, Config config)
        {
            Width = width;
            Height = height;
            BitmapConfig = config;
        }

        public int Width { get; }

        public int Height { get; }

        public Config BitmapConfig { get; }

        public bool IsRecycled { get; private set; }

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height, config);

        /// <summary>
        /// Copies size and config only, not the pixels recorded by SetPixel, unlike Android, which
        /// copies the pixels.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source) => new Bitmap(source.Width, source.Height, source.BitmapConfig);

        /// <summary>
        /// Fills nothing, so GetPixel still gives earlier SetPixel values or 0.
        /// </summary>
        public void EraseColor(Color color)
        {
        }

        public void EraseColor(int color)
        {
        }

        /// <summary>Stand-in-only record of the pixels set (this host keeps no pixel buffer otherwise).</summary>
        private int[] _pixels;

        public void SetPixel(int x, int y, Color color) => (_pixels ??= new int[Width * Height])[y * Width + x] = color.ToArgb();

        public void SetPixel(int x, int y, int color) => (_pixels ??= new int[Width * Height])[y * Width + x] = color;

        /// <summary>
        /// Gives 0 for every pixel never set. Unlike Android, an x outside the width does not throw
        /// if the index still falls inside the array.
        /// </summary>
        public int GetPixel(int x, int y) => _pixels?[y * Width + x] ?? 0;

        public void Recycle() => IsRecycled = true;

        [Register("android/graphics/Bitmap$Config")]
        public sealed class Config : Java.Lang.Object
        {
            public static Config Argb8888 { get; } = new Config();
        }

        [Register("android/graphics/Bitmap$CompressFormat")]
        public sealed class CompressFormat : Java.Lang.Object
        {
        }
    }

    [Register("android/graphics/BitmapFactory")]
    public class BitmapFactory : Java.Lang.Object
    {
        /// <summary>
        /// A 1 by 1 bitmap whatever the id, where Android would decode the resource's image.
        /// </summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888);
    }

    [Register("android/graphics/Path")]
    public class Path : Java.Lang.Object
    {
        public FillType PathFillType { get; private set; } = FillType.Winding;

        public void SetFillType(FillType fillType) => PathFillType = fillType;

        public void Reset()
        {
        }

        public void Close()
        {
        }

        public void AddRoundRect(RectF rect, float[] radii, Direction dir)
        {
        }

        public void AddRoundRect(RectF rect, float rx, float ry, Direction dir)
        {
        }

        [Register("android/graphics/Path$Direction")]
        public sealed class Direction : Java.Lang.Object
        {
            public static Direction Cw { get; } = new Direction();
        }

        [Register("android/graphics/Path$FillType")]
        public sealed class FillType : Java.Lang.Object
        {
            public static FillType Winding { get; } = new FillType();

            public static FillType InverseWinding { get; } = new FillType();
        }
    }

    [Register("android/graphics/Outline")]
    public sealed class Outline : Java.Lang.Object
    {
        public void SetRoundRect(int left, int top, int right, int bottom, float radius)
        {
        }

        public void SetRoundRect(Rect rect, float radius)
        {
        }
    }
}
