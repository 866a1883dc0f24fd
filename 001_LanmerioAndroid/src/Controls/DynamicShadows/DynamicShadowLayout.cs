using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Runtime.Versioning;
using Math = System.Math;

namespace Lanmerio.Android.Controls.DynamicShadows
{
    /// <summary>
    /// Draws a blurred copy of its first child behind it as a shadow, rendered into a bitmap at a
    /// sixteenth of the size.
    /// </summary>
    [Register("lanmerio.DynamicShadowLayout")]
    public class DynamicShadowLayout : FrameLayout
    {
        /// <summary>
        /// Downscaled bitmap sides are rounded up to a multiple of this.
        /// </summary>
        private const int ROUNDING_VALUE = 64;
        private const float SCALE_FACTOR = 16f;

        private float _shadowDx;
        private float _shadowDy;
        private float _roundingWidthScaleFactor = 1f;
        private float _roundingHeightScaleFactor = 1f;
        /// <summary>
        /// RenderScript's blur intrinsic accepts radii only up to 25, hence the clamp below.
        /// </summary>
        private float _blurRadius = 25f;
        private int _shadowAlpha = 255;
        private Bitmap? _bitmap;
        private Canvas? _canvas;
        private Paint? _paint;
        private RenderScriptBlur? renderScript;

        protected DynamicShadowLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public DynamicShadowLayout(Context context) : base(context)
        {
            Initialize(context, null);
        }

        public DynamicShadowLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context, attrs);
        }

        public DynamicShadowLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(context, attrs, defStyleAttr);
        }

        public DynamicShadowLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize(context, attrs, defStyleAttr, defStyleRes);
        }

        private void Initialize(Context context, IAttributeSet? attrs, int defStyleAttr = 0, int defStyleRes = 0)
        {
            if (attrs is not null)
            {
                TypedArray a = context.ObtainStyledAttributes(attrs, Resource.Styleable.DynamicShadowLayout, defStyleAttr, defStyleRes);
                _shadowDx = a.GetDimensionPixelSize(1, 0);
                _shadowDy = a.GetDimensionPixelSize(2, 0);
                _blurRadius = a.GetDimensionPixelSize(3, 25);
                _shadowAlpha = a.GetInt(0, 255);
                a.Recycle();
            }

            // A dimension attribute larger than 25 pixels is cut to 25; negative values become 0.
            _blurRadius = Math.Clamp(_blurRadius, 0f, 25f);
            // Clipping is turned off so the shadow may be drawn outside this layout's bounds and
            // padding.
            SetClipChildren(false);
            SetClipToPadding(false);
            // FrameLayout skips OnDraw by default; without this no shadow is drawn.
            SetWillNotDraw(false);
            _canvas = new Canvas();
            _paint = new Paint(PaintFlags.FilterBitmap) { Alpha = _shadowAlpha };
            renderScript = new RenderScriptBlur(context);
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            // Sizes 0x0 would give a bitmap only as large as the blur margin, so the bitmap is
            // rebuilt on every size change.
            _bitmap = AllocateBitmap(w, h);
            _canvas!.SetBitmap(_bitmap);
        }

        protected override void OnDraw(Canvas? canvas)
        {
            // Only the first child is shadowed; without a child no shadow is drawn.
            View? child = GetChildAt(0);
            if (child is not null)
            {
                BlurChild(child);
                DrawShadow(canvas);
            }
            base.OnDraw(canvas);
        }

        /// <summary>
        /// Re-blurs whenever any descendant is invalidated, so the shadow follows animated content.
        /// </summary>
        [SupportedOSPlatform("android26.0")]
        public override void OnDescendantInvalidated(View child, View target)
        {
            base.OnDescendantInvalidated(child, target);
            BlurChild(child);
        }

        [Obsolete("deprecated")]
        public override IViewParent? InvalidateChildInParent(int[]? location, Rect? dirty)
        {
            BlurChild(GetChildAt(0));
            return base.InvalidateChildInParent(location, dirty);
        }

        /// <summary>
        /// Example: width 1000 gives ceil(1000/16)=63, rounded to 64; the width factor is 63/64 and
        /// with radius 25 the bitmap is 64+50=114 wide.
        /// </summary>
        private Bitmap? AllocateBitmap(int measuredWidth, int measuredHeight)
        {
            int downsizeWidth = DownscaleSize(measuredWidth);
            int downsizeHeight = DownscaleSize(measuredHeight);

            int roundedWidth = RoundSize(downsizeWidth);
            int roundedHeight = RoundSize(downsizeHeight);

            // Ratio of useful to rounded size; multiplying by it undoes the rounding when the
            // shadow is scaled back up.
            _roundingHeightScaleFactor = (float)downsizeHeight / roundedHeight;
            _roundingWidthScaleFactor = (float)downsizeWidth / roundedWidth;

            // The blur radius is added on each side so the blur does not fade out at the bitmap
            // edge.
            return Bitmap.CreateBitmap(roundedWidth + ((int)_blurRadius * 2), roundedHeight + ((int)_blurRadius * 2), Bitmap.Config.Argb8888!);
        }

        private void BlurChild(View child)
        {
            _canvas!.Save();
            // Clears the previous frame; the bitmap is reused across draws.
            _bitmap!.EraseColor(0);
            SetCanvasMatrix();

            child.Draw(_canvas);
            _canvas.Restore();

            // The blur writes back into the same bitmap, so the reference stays the same object.
            if (_blurRadius > 0f)
            {
                _bitmap = renderScript!.Blur(_bitmap, _blurRadius);
            }
        }

        /// a canvas matrix makes it possible to use a smaller bitmap that is required to blur the background view
        /// and also to round the bitmap to a size divisible by 64. it gains us better performence and less memory usage.
        /// we use a ceil value to downsize the bitmap so we wont create a blank space between the draw and the background.
        /// we then do adjustments to the shadow size to do a reverse downscale of the bitmap
        private void SetCanvasMatrix()
        {
            // Example: factor 63/64 gives 15.75, so the child is drawn at 1/15.75 scale into the
            // 64-wide area.
            float scaleFactorWidth = SCALE_FACTOR * _roundingWidthScaleFactor;
            float scaleFactorHeight = SCALE_FACTOR * _roundingHeightScaleFactor;
            _canvas!.Translate(_blurRadius, _blurRadius);
            _canvas.Scale(1 / scaleFactorWidth, 1 / scaleFactorHeight);
        }

        private void DrawShadow(Canvas? canvas)
        {
            canvas!.Save();
            // Order matters: offset in screen pixels, scale up, then remove the margin in bitmap
            // pixels so the blurred edge lines up with the child.
            canvas.Translate(_shadowDx, _shadowDy);
            canvas.Scale(SCALE_FACTOR * _roundingWidthScaleFactor, SCALE_FACTOR * _roundingHeightScaleFactor);
            canvas.Translate(-_blurRadius, -_blurRadius);
            canvas.DrawBitmap(_bitmap!, 0, 0, _paint!);
            canvas.Restore();
        }

        /// <summary>
        /// ceiling the value of the downsize so we dont get a blank space
        /// </summary>
        /// <param name="value">
        /// value in pixels
        /// </param>
        private static int DownscaleSize(float value)
        {
            return (int)Math.Ceiling(value / SCALE_FACTOR);
        }

        /// <summary>
        /// in order to optimize the blur we need to round it so its divisible by the ROUNDING_VALUE
        /// </summary>
        /// <param name="value">
        /// value in pixels
        /// </param>
        private static int RoundSize(int value)
        {
            // Values already on the boundary, including 0, are kept unchanged.
            if (value % ROUNDING_VALUE == 0)
            {
                return value;
            }

            // Example: 63 becomes 63-63+64=64; 130 becomes 192.
            return value - (value % ROUNDING_VALUE) + ROUNDING_VALUE;
        }
    }
}
