// Stand-in for the PhotoView library (com.github.chrisbanes.photoview): an image view that zooms and
// pans. There are no fingers here: it keeps its scale within its bounds, and its attacher raises ViewDrag
// for a drag reported through the stand-in-only PerformDrag, as a one-finger drag does.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.AppCompat.Widget;

namespace ImageViews.Photo
{
    [Register("com/github/chrisbanes/photoview/PhotoView")]
    public class PhotoView : AppCompatImageView
    {
        public PhotoView(Context context) : this(context, null)
        {
        }

        public PhotoView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Attacher = new PhotoViewAttacher(this);
        }

        public PhotoView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected PhotoView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public PhotoViewAttacher Attacher { get; }

        public float MinimumScale => Attacher.MinimumScale;

        public float MaximumScale => Attacher.MaximumScale;

        public float Scale => Attacher.Scale;

        /// <summary>
        /// The focal point and animate are ignored: the library zooms around the focal point,
        /// animated if asked, while here only the stored scale changes and the image is not
        /// redrawn.
        /// </summary>
        public void SetScale(float scale, float focalX, float focalY, bool animate) => Attacher.SetScale(scale, animate);

        public void SetOnDoubleTapListener(GestureDetector.IOnDoubleTapListener newOnDoubleTapListener) =>
            Attacher.OnDoubleTapListener = newOnDoubleTapListener;
    }

    [Register("com/github/chrisbanes/photoview/PhotoViewAttacher")]
    public class PhotoViewAttacher : Java.Lang.Object
    {
        private float _scale = 1f;

        internal PhotoViewAttacher(PhotoView view) => View = view;

        internal PhotoView View { get; }

        public event EventHandler<ViewDragEventArgs> ViewDrag;

        public float MinimumScale { get; set; } = 1f;

        public float MaximumScale { get; set; } = 3f;

        public float Scale => _scale;

        /// <summary>
        /// This is stored but never called, since no taps are detected here; the library's attacher
        /// calls it on taps.
        /// </summary>
        internal GestureDetector.IOnDoubleTapListener OnDoubleTapListener { get; set; }

        public void SetScale(float scale, bool animate)
        {
            if (scale < MinimumScale || scale > MaximumScale)
                throw new Java.Lang.IllegalArgumentException("Scale must be within the range of minScale and maxScale");
            _scale = scale;
        }

        /// <summary>Stand-in-only: a one-finger drag by (dx, dy) pixels.</summary>
        public void PerformDrag(float dx, float dy) => ViewDrag?.Invoke(this, new ViewDragEventArgs(dx, dy));
    }

    public class ViewDragEventArgs : EventArgs
    {
        public ViewDragEventArgs(float deltaX, float deltaY)
        {
            DeltaX = deltaX;
            DeltaY = deltaY;
        }

        public float DeltaX { get; }

        public float DeltaY { get; }
    }
}
