// Stand-in for the Android host (Material Components: com.google.android.material.textfield): the text
// field layout and its edit text. The layout keeps its hint, helper and error texts; the EditText added
// to it (from the layout file) becomes its EditText, and its end icon is an ImageButton child whose
// click, visibility and drawable the layout controls.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;

namespace Google.Android.Material.TextField
{
    [Register("com/google/android/material/textfield/TextInputLayout")]
    public class TextInputLayout : LinearLayout
    {
        private const string AppNamespace = "http://schemas.android.com/apk/res-auto";

        private ImageButton _endIcon;

        public TextInputLayout(Context context) : this(context, null)
        {
        }

        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Hint, helper and error texts are only stored here; nothing draws them, unlike
            // Material.
            Hint = LayoutInflater.ResolveText(attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "hint"));
            HelperText = LayoutInflater.ResolveText(attrs?.GetAttributeValue(AppNamespace, "helperText"));
            ErrorEnabled = attrs?.GetAttributeValue(AppNamespace, "errorEnabled") == "true";
            var endIconMode = attrs?.GetAttributeValue(AppNamespace, "endIconMode");
            // Any mode but none shows the icon at once, and no mode adds its own click action; in
            // Material, clear_text shows the icon only when there is text, and password_toggle
            // toggles masking.
            AddEndIcon(context, endIconMode != null && endIconMode != "none");
        }

        public TextInputLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected TextInputLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public EditText EditText { get; private set; }

        public string Hint { get; set; }

        public string HelperText { get; set; }

        public bool ErrorEnabled { get; set; }

        private string _error;

        /// <summary>Setting an error text turns the error on, as on Android.</summary>
        public string Error
        {
            get => ErrorEnabled ? _error : null;
            set
            {
                _error = value;
                if (!string.IsNullOrEmpty(value))
                    ErrorEnabled = true;
            }
        }

        public ColorStateList DefaultHintTextColor { get; set; }

        public bool EndIconVisible
        {
            get => _endIcon?.Visibility == ViewStates.Visible;
            set
            {
                if (_endIcon != null)
                    _endIcon.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public Drawable EndIconDrawable
        {
            get => _endIcon?.Drawable;
            set => _endIcon?.SetImageDrawable(value);
        }

        public void SetEndIconOnClickListener(View.IOnClickListener listener) => _endIcon?.SetOnClickListener(listener);

        public void SetEndIconActivated(bool endIconActivated)
        {
            if (_endIcon != null)
                _endIcon.Activated = endIconActivated;
        }

        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            // A second EditText replaces the first here, where Material throws
            // IllegalArgumentException, and it sits directly in this layout rather than in
            // Material's inner frame.
            if (child is EditText editText)
                EditText = editText;
            base.AddView(child, index, @params);
        }

        private void AddEndIcon(Context context, bool visible)
        {
            _endIcon = new ImageButton(context) { Visibility = visible ? ViewStates.Visible : ViewStates.Gone };
            var id = ResourceTable.GetId("id", "text_input_end_icon");
            if (id != 0)
                _endIcon.Id = id;
            base.AddView(_endIcon, -1, GenerateDefaultLayoutParams());
        }
    }

    [Register("com/google/android/material/textfield/TextInputEditText")]
    public class TextInputEditText : AppCompatEditText
    {
        public TextInputEditText(Context context) : base(context)
        {
        }

        public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TextInputEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected TextInputEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
