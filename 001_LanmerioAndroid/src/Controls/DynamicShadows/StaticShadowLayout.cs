/*
 * Frame layout that paints a prepared shadow image under its children. Construction reads the
 * drawable, the horizontal and vertical insets and a bottom offset from XML attributes, then
 * decodes the bitmap. Each size change recomputes the target rect, and OnDraw stretches the bitmap
 * into it.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;

namespace Lanmerio.Android.Controls.DynamicShadows
{
    [Register("lanmerio.StaticShadowLayout")]
    public class StaticShadowLayout : FrameLayout
    {
        private Bitmap? _staticShadowBitmap;
        private Paint? _shadowPaint;
        /// <summary>
        /// Null until the first size change, so nothing is drawn before layout.
        /// </summary>
        private Rect? _drawingRect;
        private int _paddingVertical;
        private int _paddingHorizontal;
        private float _offsetBottom;

        protected StaticShadowLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public StaticShadowLayout(Context context) : base(context)
        {
            Initialize(context, null);
        }

        public StaticShadowLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context, attrs);
        }

        public StaticShadowLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(context, attrs, defStyleAttr);
        }

        public StaticShadowLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize(context, attrs, defStyleAttr, defStyleRes);
        }

        private void Initialize(Context context, IAttributeSet? attrs, int defStyleAttr = 0, int defStyleRes = 0)
        {
            SetClipChildren(false);
            SetClipToPadding(false);
            // Without this a ViewGroup skips OnDraw and the shadow never appears.
            SetWillNotDraw(false);

            // Attributes are required: the context-only constructor passes null and ends here with
            // an exception.
            if (attrs is null)
                throw new ArgumentNullException(nameof(attrs));

            TypedArray a = context.ObtainStyledAttributes(attrs, Resource.Styleable.StaticShadowLayout, defStyleAttr, defStyleRes);
            int shadowDrawable = a.GetResourceId(3, -1);
            _paddingVertical = a.GetDimensionPixelSize(2, 0);
            _paddingHorizontal = a.GetDimensionPixelSize(1, 0);
            // This is a fraction of the height, not pixels; ComputeRect multiplies it by the
            // height.
            _offsetBottom = a.GetFloat(0, 0f);
            a.Recycle();

            _staticShadowBitmap = BitmapFactory.DecodeResource(Resources, shadowDrawable);
            _shadowPaint = new Paint(PaintFlags.FilterBitmap);
        }

        protected override void OnDraw(Canvas? canvas)
        {
            // OnDraw runs before the children are drawn, so the shadow stays beneath them.
            if (_staticShadowBitmap is not null && _drawingRect is not null)
                canvas!.DrawBitmap(_staticShadowBitmap, null, _drawingRect, _shadowPaint);
            base.OnDraw(canvas);
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            ComputeRect(w, h);
        }

        private void ComputeRect(int width, int height)
        {
            // The rect uses this view's own width and height, matching the canvas, which is in
            // this view's own coordinates.
            int left = _paddingHorizontal;
            int top = _paddingVertical;
            int right = width - _paddingHorizontal;
            // Example: height 200, vertical padding 10 and offset 0.1 give 200 - 10 + 20 = 210,
            // ten pixels past the view's bottom edge.
            int bottom = height - _paddingVertical + (int)(height * _offsetBottom);
            // DrawBitmap with a null source rect stretches the whole bitmap into this rect.
            _drawingRect = new Rect(left, top, right, bottom);
        }
    }
}
