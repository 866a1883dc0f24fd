// Stand-in for the Android host (Mono.Android): Android.Graphics.Drawables. A drawable keeps its bounds,
// colour and resource id (a <shape> background in a layout is a GradientDrawable with its corners); nothing
// is drawn on this host.
using System;
using Android.Graphics;
using Android.Runtime;

namespace Android.Graphics.Drawables
{
    [Register("android/graphics/drawable/Drawable")]
    public abstract class Drawable : Java.Lang.Object
    {
        public Rect Bounds { get; private set; } = new Rect();

        public virtual int IntrinsicHeight => -1;

        public int Alpha { get; set; } = 255;

        public virtual void Draw(Canvas canvas)
        {
        }

        public void SetBounds(int left, int top, int right, int bottom) => Bounds = new Rect(left, top, right, bottom);

        public virtual Drawable Mutate() => this;

        /// <summary>
        /// Always true here, while Android returns whether the visibility actually changed.
        /// </summary>
        public bool SetVisible(bool visible, bool restart) => true;
    }

    /// <summary>Stand-in-only: a drawable resource (@drawable/x, a mipmap, ...) by its id.</summary>
    public sealed class ResourceDrawable : Drawable
    {
        public ResourceDrawable(int resourceId) => ResourceId = resourceId;

        public int ResourceId { get; }
    }

    [Register("android/graphics/drawable/ColorDrawable")]
    public class ColorDrawable : Drawable
    {
        public ColorDrawable()
        {
        }

        public ColorDrawable(Color color) => Color = color;

        public Color Color { get; set; }
    }

    [Register("android/graphics/drawable/BitmapDrawable")]
    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) => Bitmap = bitmap;

        public Bitmap Bitmap { get; }

        /// <summary>
        /// The bitmap's raw pixel height, with no scaling by screen density as Android does.
        /// </summary>
        public override int IntrinsicHeight => Bitmap?.Height ?? -1;
    }

    [Register("android/graphics/drawable/GradientDrawable")]
    public class GradientDrawable : Drawable
    {
        private float[] _cornerRadii;

        public Color Color { get; private set; }

        public ShapeType Shape { get; private set; }

        public float CornerRadius { get; set; }

        public void SetColor(Color argb) => Color = argb;

        public void SetColor(int argb) => Color = new Color(argb);

        public void SetShape(ShapeType shape) => Shape = shape;

        /// <summary>
        /// Width and colour are dropped here, so nothing of the stroke can be read back.
        /// </summary>
        public void SetStroke(int width, Color color)
        {
        }

        public void SetCornerRadii(float[] radii) => _cornerRadii = radii;

        public float[] GetCornerRadii() => _cornerRadii;

        /// <summary>Stand-in-only: a drawable resource whose file is a &lt;shape&gt;, with its corner radius; else null.</summary>
        internal static GradientDrawable FromShape(int resourceId, Android.Util.DisplayMetrics metrics)
        {
            var file = Android.Content.Res.ResourceTable.TryGetName(resourceId, out var type, out var name) ? Android.Content.Res.ResourceTable.FindFile(type, name) : null;
            var root = file == null ? null : System.Xml.Linq.XDocument.Load(file).Root;
            if (root?.Name.LocalName != "shape")
                return null;
            var drawable = new GradientDrawable();
            var radius = root.Element("corners")?.Attribute(System.Xml.Linq.XName.Get("radius", "http://schemas.android.com/apk/res/android"))?.Value;
            // Only the corners radius is read from the shape file, as all eight radii; its solid
            // colour, stroke and shape type are not applied.
            if (radius != null)
                drawable.SetCornerRadii(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(drawable.CornerRadius = Android.Content.Res.Resources.ParseDimension(radius, metrics), 8)));
            return drawable;
        }
    }

    public enum ShapeType
    {
        Rectangle = 0,
        Oval = 1,
        Line = 2,
        Ring = 3,
    }

    [Register("android/graphics/drawable/AnimationDrawable")]
    public class AnimationDrawable : Drawable
    {
        public bool IsRunning { get; private set; }

        public void Start() => IsRunning = true;

        public void Stop() => IsRunning = false;
    }
}
