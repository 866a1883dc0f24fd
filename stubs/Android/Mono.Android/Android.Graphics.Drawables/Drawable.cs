// Stand-in for the Android host (Mono.Android): Android.Graphics.Drawables. A drawable keeps its bounds,
// colour and resource id; nothing is drawn on this host.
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

        public void SetStroke(int width, Color color)
        {
        }

        public void SetCornerRadii(float[] radii) => _cornerRadii = radii;

        public float[] GetCornerRadii() => _cornerRadii;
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
