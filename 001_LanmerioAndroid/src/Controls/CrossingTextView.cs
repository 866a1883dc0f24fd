/*
 * Wraps an inflated layout holding one TextView and styles it from the CrossingTextView XML
 * attributes: text, colour with charcoalV2 as fallback, and size in pixels. Only the two
 * constructors that take attributes inflate the layout, so Text works only on views built through
 * them.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using Lanmerio.Android.Extensions;

namespace Lanmerio.Android.Controls
{
    /// <summary>
    /// Кастомный TextView с вертикально зачеркнутым текстом.
    /// </summary>
    public class CrossingTextView : ConstraintLayout
    {
        private View _view;
        private TextView _textView;
        public string Text { get => _textView.Text; set => _textView.Text = value; }

        /// <summary>
        /// Inflates nothing, so _textView stays null for views created here.
        /// </summary>
        public CrossingTextView(Context context) : base(context)
        {
        }

        public CrossingTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context, attrs);
        }

        public CrossingTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(context, attrs);
        }

        protected CrossingTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Метод инициализации с обработкой аттрибутов.
        /// </summary>
        /// <param name="context"> <see cref="Android.Content.Context"/></param>
        /// <param name="attrs"> <see cref="Android.Util.IAttributeSet"/></param>
        private void Initialize(Context context, IAttributeSet attrs)
        {
            _view = Inflate(context, Resource.Layout.layout_crossing_text_view, this);
            // No default style attribute or default style resource is applied here.
            var styleAttributes = context.ObtainStyledAttributes(attrs, Resource.Styleable.CrossingTextView, 0, 0);

            _textView = _view.FindViewById<TextView>(Resource.Id.textView)!;

            var textColor = styleAttributes.GetColor(Resource.Styleable.CrossingTextView_CrossingTextViewText_color, ContextCompat.GetColor(context, Resource.Color.charcoalV2));
            var text = styleAttributes.GetString(Resource.Styleable.CrossingTextView_CrossingTextViewText_text);
            // The dimension is read already converted to pixels; without the attribute the
            // fallback is 0.
            var textSize = styleAttributes.GetDimensionPixelSize(Resource.Styleable.CrossingTextView_CrossingTextViewText_textSize, 0);

            _textView!.Text = text;
                
            _textView.SetTextColor(textColor);
            // Px units keep the pixel value from being scaled a second time, as sp would be.
            _textView.SetTextSize(ComplexUnitType.Px, textSize);
            // Recycle comes only after every value has been read from the typed array.
            styleAttributes.Recycle();
        }
    }
}
