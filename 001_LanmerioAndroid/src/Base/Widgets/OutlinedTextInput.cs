/*
 * Provides an outlined text field with a floating upper hint, an error line with an icon, and one
 * action button. The widget inflates its layout into itself and caches the child views. Text,
 * focus and explicit calls all go through UpdateHintVisibility, so the upper hint shows whenever
 * the field is focused or holds text. The action button's icon and visibility depend on both the
 * chosen ButtonStyle and the error state.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Lanmerio.Android.Base.WidgetBases;
using Lanmerio.Android.Extensions;
using Color = Android.Graphics.Color;


namespace Lanmerio.Android.Base.Widgets
{
    [Register("lanmerio.OutlinedTextInput")]
    public class OutlinedTextInput : ConstraintLayoutWidgetBase
    {
        TextView _errorText;
        TextView _upperHintText;
        ViewGroup _inputLayout;
        EditText _inputEditText;
        ImageButton _imageButton;
        ImageButton _errorImageButton;
        ViewGroup _bgView;

        /// <summary>
        /// Stored separately because the EditText's own hint is blanked while the field is focused
        /// and empty.
        /// </summary>
        string _hint = string.Empty;

        public enum ButtonStyle
        {
            None,
            Clear,
            Contacts,
            Checkmark,
        }

        ButtonStyle _buttonStyle;
        public EditText EditText => _inputEditText;

        bool _errorState;

        /// <summary>
        /// Passes the current style so handlers can tell which action was tapped. The widget does
        /// not act on the tap itself; for example, a Clear tap only clears the text if the handler
        /// calls Clear().
        /// </summary>
        public event Action<ButtonStyle> ButtonTapped;

        public string Hint
        {
            get => _hint;
            set
            {
                // The hint goes to three places, and then the visibility is recomputed. If the
                // field is focused and empty, the inline hint assigned here is immediately blanked
                // again.
                _upperHintText.Text = _hint = _inputEditText.Hint = value;
                UpdateHintVisibility(_inputEditText.Text.Length > 0, _inputEditText.HasFocus);
            }
        }

        protected OutlinedTextInput(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public OutlinedTextInput(Context context) : base(context)
        {
            Initialize(context, null);
        }

        public OutlinedTextInput(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context, attrs);
        }

        public OutlinedTextInput(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(context, attrs);
        }

        public OutlinedTextInput(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize(context, attrs);
        }

        void Initialize(Context context, IAttributeSet attrs)
        {
            var root = View.Inflate(context, Resource.Layout.OutlineTextInputWidget, this);
            _inputLayout = root.RequireView<ViewGroup>(Resource.Id.outlinedTextInput_layout);
            _inputEditText = root.RequireView<EditText>(Resource.Id.outlinedTextInput_inputEditText);
            _errorText = root.RequireView<TextView>(Resource.Id.outlinedTextInput_error);
            _upperHintText = root.RequireView<TextView>(Resource.Id.outlinedTextInput_upperHint);
            _imageButton = root.RequireView<ImageButton>(Resource.Id.outlinedTextInput_button);
            _errorImageButton = root.RequireView<ImageButton>(Resource.Id.error_image_button);
            _bgView = root.RequireView<ViewGroup>(Resource.Id.outlinedTextInput_bgView);

            _imageButton.Click += (s, e) =>
            {
                ButtonTapped?.Invoke(_buttonStyle);
            };
            
            _inputEditText.TextChanged += InputTextChanged;
            _inputEditText.FocusChange += InputFocusChanged;

            // Tapping anywhere on the widget focuses the input and forces the soft keyboard open.
            root.Click += (s, e) =>
            {
                _inputEditText.RequestFocus();
                InputMethodManager inputMethodManager = InputMethodManager.FromContext(_inputEditText.Context);
                inputMethodManager.ShowSoftInput(_inputEditText, ShowFlags.Forced);
            };
        }

        void InputFocusChanged(object sender, FocusChangeEventArgs e)
        {
            var hasText = _inputEditText.Text.Length > 0;
            UpdateHintVisibility(hasText, e.HasFocus);
        }

        public void Clear()
        {
            // Assigning null triggers TextChanged, which also drops an automatic Clear button back
            // to None.
            if (_inputEditText.Text.Length > 0)
                _inputEditText.Text = null;

            UpdateHintVisibility(false, _inputEditText.HasFocus);
        }

        void InputTextChanged(object sender, global::Android.Text.TextChangedEventArgs e)
        {
            var hasText = _inputEditText.Text.Length > 0;
            UpdateHintVisibility(hasText, _inputEditText.HasFocus);

            // Only None and Clear switch automatically. Clear shows while there is text and None
            // while it is empty. Contacts and Checkmark are never overwritten by typing.
            if (_buttonStyle is ButtonStyle.None or ButtonStyle.Clear)
            {
                SetButtonStyle(hasText ? ButtonStyle.Clear : ButtonStyle.None);
            }
        }

        void UpdateHintVisibility(bool hasText, bool hasFocus)
        {
            _upperHintText.Visibility = (hasFocus || hasText).ToVisibility();

            // Example: focused with no text gives an empty inline hint and a visible upper hint,
            // so the hint is not shown twice. Unfocused and empty gives a hidden upper hint and
            // the inline hint.
            _inputEditText.Hint = hasFocus && hasText == false ? "" : _hint;
        }

        public void SetError(string text, bool error)
        {
            _errorState = error;
            // Toggles the Activated state on the background and the upper hint along with the
            // error.
            _bgView.Activated = error;
            _upperHintText.Activated = error;
            _errorImageButton.Visibility = error.ToVisibility();
            // While in error, the error icon replaces the action button. When the error clears,
            // the button returns only if its style is not None.
            _imageButton.Visibility = (!error && _buttonStyle != ButtonStyle.None).ToVisibility();
            _errorText.Visibility = error.ToVisibility();
            _errorText.Text = text;
        }

        public void SetButtonStyle(ButtonStyle style)
        {
            _buttonStyle = style;
            // Respects the current error state, so changing the style during an error keeps the
            // button hidden until SetError clears it.
            _imageButton.Visibility = (!_errorState && style != ButtonStyle.None).ToVisibility();

            switch (style)
            {
                case ButtonStyle.Clear:
                    _imageButton.SetImageResource(Resource.Drawable.clear);
                    break;
                case ButtonStyle.Checkmark:
                    _imageButton.SetImageResource(Resource.Drawable.checkmark);
                    break;
                case ButtonStyle.Contacts:
                    _imageButton.SetImageResource(Resource.Drawable.contacts);
                    break;
                default:
                    // Reached for None, where the button is hidden anyway, so the icon only
                    // matters if the style later changes.
                    _imageButton.SetImageResource(Resource.Drawable.clear);
                    break;
            }
        }
    }
}
