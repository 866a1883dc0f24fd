/*
 * A horizontal strip: a text that fills the free width and a close image at its end. The close
 * image starts hidden, and its visibility follows whether CloseClicked has handlers. A click on it
 * is passed on to those handlers with the strip as sender.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Common.Common;

namespace Lanmerio.Android.Controls
{
    /// <summary>
    /// A message strip inside a screen's layout: its text, and a close button that is shown once
    /// something listens to CloseClicked.
    /// </summary>
    public class SnackView : LinearLayout
    {
        private ImageView _closeButton;
        /// <summary>
        /// Backing delegate for CloseClicked; it is null when no handler is attached, and that is
        /// what hides the close button.
        /// </summary>
        private EventHandler _closeClicked;

        public SnackView(Context context) : base(context)
        {
            Init(context);
        }

        public SnackView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context);
        }

        public SnackView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init(context);
        }

        /// <summary>
        /// Wraps an existing Java object and runs no Init, so neither TextView nor the close button
        /// is created here.
        /// </summary>
        protected SnackView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public TextView TextView { get; private set; }

        public string Text
        {
            get => TextView.Text;
            set => TextView.Text = value;
        }

        public event EventHandler CloseClicked
        {
            add
            {
                _closeClicked += value;
                _closeButton.Visibility = ViewStates.Visible;
            }
            remove
            {
                _closeClicked -= value;
                // The button hides only when the last handler goes: with two handlers, removing
                // one keeps it visible.
                _closeButton.Visibility = _closeClicked == null ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        /// <summary>
        /// Shows the text with its highlights clickable.
        /// </summary>
        public void AddLinkedText(LinkedText linkedText)
        {
            TextView.AddLinkedText(linkedText);
        }

        private void Init(Context context)
        {
            Orientation = Orientation.Horizontal;

            TextView = new TextView(context);
            AddView(TextView, new LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f));

            _closeButton = new ImageView(context) { Visibility = ViewStates.Gone };
            _closeButton.SetImageResource(Resource.Drawable.clear);
            // The field is read at click time, so handlers added later are still called; the
            // sender is the strip, not the image.
            _closeButton.Click += (sender, args) => _closeClicked?.Invoke(this, EventArgs.Empty);
            AddView(_closeButton, new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));
        }
    }
}
