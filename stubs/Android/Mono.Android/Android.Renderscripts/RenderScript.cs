// Stand-in for the Android host (Mono.Android): Android.Renderscripts, the GPU compute API used to blur a
// bitmap. This host draws no pixels: the blur copies nothing and leaves the bitmap as it is.
using Android.Content;
using Android.Graphics;
using Android.Runtime;

namespace Android.Renderscripts
{
    [Register("android/renderscript/RenderScript")]
    public class RenderScript : Java.Lang.Object
    {
        public static RenderScript Create(Context context) => new RenderScript();

        public void Destroy()
        {
        }
    }

    [Register("android/renderscript/Element")]
    public class Element : Java.Lang.Object
    {
        public static Element U8_4(RenderScript rs) => new Element();
    }

    [Register("android/renderscript/Type")]
    public class Type : Java.Lang.Object
    {
        internal Type(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; }

        public int Y { get; }
    }

    [Register("android/renderscript/Allocation")]
    public class Allocation : Java.Lang.Object
    {
        private Allocation(Type type) => Type = type;

        public Type Type { get; }

        public static Allocation CreateFromBitmap(RenderScript rs, Bitmap b) => new Allocation(new Type(b.Width, b.Height));

        public static Allocation CreateTyped(RenderScript rs, Type type) => new Allocation(type);

        public void CopyTo(Bitmap b)
        {
        }

        public void Destroy()
        {
        }
    }

    [Register("android/renderscript/ScriptIntrinsicBlur")]
    public class ScriptIntrinsicBlur : Java.Lang.Object
    {
        public float Radius { get; private set; }

        public static ScriptIntrinsicBlur Create(RenderScript rs, Element e) => new ScriptIntrinsicBlur();

        /// <summary>
        /// Any radius is kept here. Android throws for a radius that is not above 0 and at most 25.
        /// </summary>
        public void SetRadius(float radius) => Radius = radius;

        public void SetInput(Allocation ain)
        {
        }

        public void ForEach(Allocation aout)
        {
        }
    }
}
