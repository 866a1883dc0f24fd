/*
 * A text view that, after normal measuring, narrows its width to its widest laid-out line plus
 * compound padding and keeps the height the base measure chose.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Widget;

namespace Lanmerio.Android.Controls
{
    // native "wrap_content" doesn't work with autoSizeTextType="uniform"
    // https://issuetracker.google.com/issues/152258200
    [Register("lanmerio.WrapTextView")]
    public class WrapTextView : TextView
    {
        public WrapTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public WrapTextView(Context context) : base(context)
        {
        }

        public WrapTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WrapTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public WrapTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        /// <summary>
        /// The base measure runs first so that Layout reflects the current text and width; then
        /// only the width is replaced.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            var layout = Layout;

            // Layout is null before the first layout pass, and the base measurement is then kept
            // unchanged.
            if (layout != null)
            {
                var line_max = 0f;

                for (var i = 0; i < layout.LineCount; i++)
                {
                    var line_width = layout.GetLineMax(i);
                    if (line_width > line_max)
                        line_max = line_width;
                }

                var height = MeasuredHeight;
                // Lines of 120.3 and 98.0 pixels with 8 pixels of compound padding on each side
                // give Ceiling(120.3) + 16 = 137.
                var width = (int)System.Math.Ceiling(line_max) + CompoundPaddingLeft + CompoundPaddingRight;

                SetMeasuredDimension(width, height);
            }
        }
    }
}
