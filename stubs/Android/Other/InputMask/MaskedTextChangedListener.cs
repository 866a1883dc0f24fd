// Small working replacement for the input-mask-android library (InputMask): installed on an EditText, the
// listener formats what is typed by a mask such as "+7 ([000]) [000]-[00]-[00]" and reports whether the
// mask is filled, the extracted value (the characters typed into the mask's slots) and the formatted text.
// Mask syntax: [0] digit, [9] optional digit, [A] letter, [a] optional letter, [_] letter or digit,
// [-] optional letter or digit; {x} a fixed character kept in the extracted value; any other character a
// fixed character shown only in the formatted text. With Autocomplete the fixed characters after the last
// typed one are added at once (not while deleting), and focusing an empty field shows the leading ones.
using System;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace InputMask
{
    [Register("com/redmadrobot/inputmask/MaskedTextChangedListener")]
    public class MaskedTextChangedListener : Java.Lang.Object, ITextWatcher, View.IOnFocusChangeListener
    {
        private readonly Mask _mask;
        private readonly EditText _field;
        private Mask.Result _result;
        private bool _formatting;

        public MaskedTextChangedListener(string primaryFormat, EditText field, IValueListener valueListener)
        {
            _mask = new Mask(primaryFormat);
            _field = field;
            ValueListener = valueListener;
        }

        public static CompanionObject Companion { get; } = new CompanionObject();

        public bool Autocomplete { get; set; } = true;

        public IValueListener ValueListener { get; set; }

        public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
        {
        }

        public void OnTextChanged(ICharSequence s, int start, int before, int count)
        {
            if (_formatting)
                return;
            var deleting = count < before;
            _result = _mask.Apply(s?.ToString() ?? string.Empty, Autocomplete && !deleting);
        }

        public void AfterTextChanged(IEditable s)
        {
            if (_formatting || _result == null)
                return;
            var result = _result;
            _result = null;
            SetText(result.Formatted);
            ValueListener?.OnTextChanged(result.Complete, result.Extracted, result.Formatted);
        }

        public void OnFocusChange(View view, bool hasFocus)
        {
            if (!hasFocus || !Autocomplete || !string.IsNullOrEmpty(_field.Text))
                return;
            var result = _mask.Apply(string.Empty, true);
            SetText(result.Formatted);
            ValueListener?.OnTextChanged(result.Complete, result.Extracted, result.Formatted);
        }

        private void SetText(string text)
        {
            if (_field.Text == text)
                return;
            _formatting = true;
            try
            {
                _field.Text = text;
                _field.SetSelection(text.Length);
            }
            finally
            {
                _formatting = false;
            }
        }

        [Register("com/redmadrobot/inputmask/MaskedTextChangedListener$ValueListener")]
        public interface IValueListener : IJavaObject
        {
            void OnTextChanged(bool maskFilled, string extractedValue, string formattedValue);
        }

        [Register("com/redmadrobot/inputmask/MaskedTextChangedListener$Companion")]
        public sealed class CompanionObject : Java.Lang.Object
        {
            /// <summary>Installs a mask listener on the field as its text watcher and focus listener.</summary>
            public MaskedTextChangedListener InstallOn(EditText editText, string primaryFormat, IValueListener valueListener)
            {
                var listener = new MaskedTextChangedListener(primaryFormat, editText, valueListener);
                editText.AddTextChangedListener(listener);
                editText.SetOnFocusChangeListener(listener);
                return listener;
            }
        }
    }

    /// <summary>The binding's value listener made from a delegate: (maskFilled, extractedValue, formattedValue).</summary>
    public class ValueListener : Java.Lang.Object, MaskedTextChangedListener.IValueListener
    {
        private readonly Action<bool, string, string> _onTextChanged;

        public ValueListener(Action<bool, string, string> onTextChanged) => _onTextChanged = onTextChanged;

        public void OnTextChanged(bool maskFilled, string extractedValue, string formattedValue) =>
            _onTextChanged?.Invoke(maskFilled, extractedValue, formattedValue);
    }
}
