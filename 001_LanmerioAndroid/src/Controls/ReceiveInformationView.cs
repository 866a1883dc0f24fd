/*
 * A compound control that inflates a fixed layout into itself, keeps references to its address
 * text, method text and method image, and lets callers read or set the two texts as plain strings.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using AndroidX.ConstraintLayout.Widget;

namespace Lanmerio.Android.Controls
{
    public class ReceiveInformationView : ConstraintLayout
    {
        View _view;

        public ReceiveInformationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Passing this as the root attaches the inflated children to this control, so the
            // lookups below search those children.
            _view = View.Inflate(context, Resource.Layout.receive_information_view, this);

            // These lookups must follow the inflation; an id missing from the layout leaves its
            // property null, and the text accessors would then throw.
            ReceiveAddressTextView = _view.FindViewById<TextView>(Resource.Id.receive_address_text_view);
            ReceiveMethodTextView = _view.FindViewById<TextView>(Resource.Id.receive_method_text_view);
            ReceiveMethodImageView = _view.FindViewById<ImageView>(Resource.Id.receive_method_image_view);
        }

        public TextView ReceiveMethodTextView { get; private set; }
        public TextView ReceiveAddressTextView { get; private set; }
        public ImageView ReceiveMethodImageView { get; private set; }

        /// <summary>
        /// Reads and writes go straight to the child view, so the control stores no copy of the
        /// text.
        /// </summary>
        public string ReceiveMethodText
        {
            get { return ReceiveMethodTextView.Text; }
            set { ReceiveMethodTextView.Text = value; }
        }

        public string ReceiveAddressText
        {
            get { return ReceiveAddressTextView.Text; }
            set { ReceiveAddressTextView.Text = value; }
        }
    }
}
