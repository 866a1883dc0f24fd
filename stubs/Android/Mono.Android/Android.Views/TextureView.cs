// Stand-in for the Android host (Mono.Android): android.view.TextureView, a view that shows a drawing
// surface (the base of SkiaSharp's GL view). This host draws nothing: it is a plain view.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    [Register("android/view/TextureView")]
    public class TextureView : View
    {
        public TextureView(Context context) : base(context)
        {
        }

        public TextureView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TextureView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected TextureView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public bool Opaque { get; private set; } = true;

        public void SetOpaque(bool opaque) => Opaque = opaque;
    }
}
