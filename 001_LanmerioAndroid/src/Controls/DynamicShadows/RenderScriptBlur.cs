/*
 * Blurs a bitmap in place with RenderScript's intrinsic blur. Each call copies the bitmap into a
 * new input allocation, blurs it into one kept output allocation, copies the result back and
 * returns the same bitmap. The output allocation is rebuilt only when the bitmap size changes.
 */
using Android.Content;
using Android.Graphics;
using Android.Renderscripts;

namespace Lanmerio.Android.Controls.DynamicShadows
{
    public class RenderScriptBlur
    {
        private readonly RenderScript _renderScript;
        private readonly ScriptIntrinsicBlur _blurScript;
        private Allocation? _outAllocation;

        /// <summary>
        /// These start at zero, so the first call always builds the output allocation.
        /// </summary>
        private int lastWidth;
        private int lastHeight;

        public RenderScriptBlur(Context context)
        {
            _renderScript = RenderScript.Create(context)!;
            _blurScript = ScriptIntrinsicBlur.Create(_renderScript, Element.U8_4(_renderScript))!;
        }

        public Bitmap Blur(Bitmap bitmap, float blurRadius)
        {
            Allocation inAllocation = Allocation.CreateFromBitmap(_renderScript, bitmap)!;

            if (!CanReuseAllocation(bitmap))
            {
                _outAllocation?.Destroy();
                _outAllocation = Allocation.CreateTyped(_renderScript, inAllocation.Type);
                lastWidth = bitmap.Width;
                lastHeight = bitmap.Height;
            }

            _blurScript.SetRadius(blurRadius);
            _blurScript.SetInput(inAllocation);
            _blurScript.ForEach(_outAllocation);
            _outAllocation!.CopyTo(bitmap);
            // Only the per-call input allocation is destroyed here.
            inAllocation.Destroy();
            return bitmap;
        }

        private bool CanReuseAllocation(Bitmap bitmap)
        {
            return bitmap.Width == lastWidth && bitmap.Height == lastHeight;
        }
    }
}
