/*
 * A horizontal code entry built from an inflated layout: an input, a clear image that empties it,
 * an info image, and OK and cancel buttons, all exposed for the owner to wire up. Three flags
 * drive UpdateState, which colours the text and shows or hides the info image.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Lanmerio.Android.Ecom.Cart.CheckoutAccordionViews
{
    /// <summary>
    /// A code input with its OK, clear and cancel buttons and an info sign shown once a code with
    /// information is entered.
    /// </summary>
    public class TextViewWithOk : LinearLayout
    {
        private bool _isError;
        private bool _isPromocodeEntered;
        private bool _isPromocodeInfoExists;

        public TextViewWithOk(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Horizontal;
            Inflate(context, Resource.Layout.text_view_with_ok, this);

            Input = FindViewById<EditText>(Resource.Id.textWithOkInput)!;
            ClearButton = FindViewById<ImageView>(Resource.Id.textWithOkClearButton)!;
            OkInfoView = FindViewById<ImageView>(Resource.Id.textWithOkInfo)!;
            OkButton = FindViewById<Button>(Resource.Id.textWithOkOkButton)!;
            CancelButton = FindViewById<Button>(Resource.Id.textWithOkCancelButton)!;

            ClearButton.Click += (_, _) => Input.Text = string.Empty;
            // Applies the starting state: black text and a hidden info image.
            UpdateState();
        }

        public EditText Input { get; }

        public Button OkButton { get; }

        public ImageView ClearButton { get; }

        public Button CancelButton { get; }

        public ImageView OkInfoView { get; }

        public string Hint
        {
            get => Input.Hint;
            set => Input.Hint = value;
        }

        public bool IsEnabled
        {
            get => Input.Enabled;
            set
            {
                // An entered code keeps the input disabled even when the row is enabled, so the
                // getter can read false right after true is set.
                Input.Enabled = value && !_isPromocodeEntered;
                OkButton.Enabled = value;
                CancelButton.Enabled = value;
            }
        }

        public bool IsError
        {
            get => _isError;
            set
            {
                _isError = value;
                UpdateState();
            }
        }

        /// <summary>
        /// An entered code can't be edited; it is only cancelled.
        /// </summary>
        public bool IsPromocodeEntered
        {
            get => _isPromocodeEntered;
            set
            {
                _isPromocodeEntered = value;
                // Sets the input directly, so clearing this flag enables the input whatever
                // IsEnabled was last given.
                Input.Enabled = !value;
                UpdateState();
            }
        }

        public bool IsPromocodeInfoExists
        {
            get => _isPromocodeInfoExists;
            set
            {
                _isPromocodeInfoExists = value;
                UpdateState();
            }
        }

        private void UpdateState()
        {
            // Red marks an error; otherwise the text is black.
            Input.SetTextColor(_isError ? Color.Red : Color.Black);
            // The info image needs both flags: a code entered with no information, or information
            // with no entered code, keeps it hidden.
            OkInfoView.Visibility = _isPromocodeEntered && _isPromocodeInfoExists ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
