// Stand-in for SkiaSharp's Android views (SkiaSharp.Views.Android): a view that SkiaSharp paints on, as a
// plain canvas view and as a GL texture view. There is no screen to put a frame on, so no frame is ever
// painted: the views keep their settings and their paint hooks.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace SkiaSharp.Views.Android
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    public class SKPaintGLSurfaceEventArgs : EventArgs
    {
        public SKPaintGLSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : View
    {
        public SKCanvasView(Context context) : base(context)
        {
        }

        public SKCanvasView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected SKCanvasView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e) => PaintSurface?.Invoke(this, e);
    }

    /// <summary>A GL surface view (on Android a TextureView): its GL thread runs between OnResume and OnPause.</summary>
    public class SKGLTextureView : View
    {
        public SKGLTextureView(Context context) : base(context)
        {
        }

        public SKGLTextureView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected SKGLTextureView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler<SKPaintGLSurfaceEventArgs> PaintSurface;

        public bool IsOpaque { get; private set; } = true;

        public bool IsRunning { get; private set; }

        public void SetOpaque(bool opaque) => IsOpaque = opaque;

        public virtual void OnPause() => IsRunning = false;

        public virtual void OnResume() => IsRunning = true;

        protected virtual void OnPaintSurface(SKPaintGLSurfaceEventArgs e) => PaintSurface?.Invoke(this, e);
    }
}
