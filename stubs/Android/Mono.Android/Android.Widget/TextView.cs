// Stand-in for the Android host (Mono.Android): android.widget.TextView. It keeps its text (plain or
// styled), hint, colours and input settings; setting the text (Text, TextFormatted, SetText, and typing
// through the stand-in-only Type) raises BeforeTextChanged, TextChanged and AfterTextChanged and the added
// text watchers, passing through the input filters, as Android does. The layout's android:text and
// android:hint are read at inflation. OnEditorAction (stand-in-only PerformEditorAction) raises
// EditorAction.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;

namespace Android.Widget
{
    [Register("android/widget/TextView")]
    public class TextView : View
    {
        private ICharSequence _text = new SpannableStringBuilder();
        private readonly List<ITextWatcher> _watchers = new List<ITextWatcher>();
        private IOnEditorActionListener _editorActionListener;
        private IInputFilter[] _filters = System.Array.Empty<IInputFilter>();

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            ApplyTextAttributes(attrs);
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs)
        {
        }

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public string Text
        {
            get => _text?.ToString() ?? string.Empty;
            set => SetText(new SpannableStringBuilder(value ?? string.Empty), BufferType.Normal);
        }

        public ICharSequence TextFormatted
        {
            get => _text;
            set => SetText(value, BufferType.Normal);
        }

        public int Length() => Text.Length;

        public string Hint
        {
            get => HintFormatted?.ToString();
            set => HintFormatted = value == null ? null : new Java.Lang.String(value);
        }

        public ICharSequence HintFormatted { get; set; }

        public ColorStateList TextColors { get; private set; } = ColorStateList.ValueOf(Color.Black);

        public ColorStateList HintTextColors { get; private set; }

        public ColorStateList LinkTextColors { get; set; }

        public float TextSize { get; set; } = 14f * 2.625f;

        public Typeface Typeface { get; private set; }

        public PaintFlags PaintFlags { get; set; }

        public TextPaint Paint { get; } = new TextPaint();

        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;

        public InputTypes InputType { get; set; }

        public ImeAction ImeOptions { get; set; }

        public IMovementMethod MovementMethod { get; set; }

        public TextUtils.TruncateAt Ellipsize { get; set; }

        public int MaxLines { get; private set; } = int.MaxValue;

        public bool AllCaps { get; private set; }

        public ActionMode.ICallback CustomSelectionActionModeCallback { get; set; }

        public int SelectionStart { get; private set; }

        public int SelectionEnd { get; private set; }

        /// <summary>
        /// Compound drawables are not counted in this stub; in Android the total and compound
        /// paddings on a side add the width of the drawable on that side and its drawable padding.
        /// </summary>
        public int TotalPaddingLeft => PaddingLeft;

        public int TotalPaddingTop => PaddingTop;

        public int CompoundPaddingLeft => PaddingLeft;

        public int CompoundPaddingRight => PaddingRight;

        public int LineCount => Layout.LineCount;

        public Layout Layout => new Layout(Text, TextSize * 0.5f);

        private Drawable[] _compoundDrawables = new Drawable[4];
        private bool _selectable;

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void AddTextChangedListener(ITextWatcher watcher) => _watchers.Add(watcher);

        public void SetOnEditorActionListener(IOnEditorActionListener listener) => _editorActionListener = listener;

        public virtual void SetFilters(IInputFilter[] filters) => _filters = filters ?? System.Array.Empty<IInputFilter>();

        public void SetText(string text) => Text = text;

        public void SetText(int resid) => Text = Resources.GetString(resid);

        public void SetText(ICharSequence text, BufferType type) => SetTextInternal(text, type, true);

        public void SetText(string text, BufferType type) => SetText(new SpannableStringBuilder(text ?? string.Empty), type);

        public void SetText(char[] text, int start, int len) => Text = new string(text, start, len);

        /// <summary>
        /// Append replaces the whole text in this stub, so the input filters see the whole text and
        /// the watchers see a change from 0 over the old length; Android appends to the buffer and
        /// reports only the added range.
        /// </summary>
        public void Append(string text) => Text = Text + text;

        /// <summary>Stand-in-only: the user focuses the field and types this text over its text (input filters apply).</summary>
        public void Type(string text)
        {
            RequestFocus();
            SetTextInternal(new SpannableStringBuilder(text ?? string.Empty), BufferType.Editable, true);
        }

        private void SetTextInternal(ICharSequence text, BufferType type, bool filter)
        {
            text ??= new SpannableStringBuilder();
            if (filter && _filters.Length > 0)
            {
                var dest = new SpannableString(string.Empty);
                foreach (var inputFilter in _filters)
                {
                    var filtered = inputFilter.FilterFormatted(text, 0, text.Length(), dest, 0, 0);
                    if (filtered != null)
                        text = filtered;
                }
            }
            var old = _text;
            var oldLength = old?.Length() ?? 0;
            foreach (var watcher in _watchers.ToArray())
                watcher.BeforeTextChanged(old, 0, oldLength, text.Length());
            BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(old?.ToString() ?? string.Empty, 0, oldLength, text.Length()));
            var stored = text is IEditable ? text : new SpannableStringBuilder(text);
            _text = stored;
            SelectionStart = SelectionEnd = System.Math.Min(SelectionEnd, stored.Length());
            OnTextChanged(stored, 0, oldLength, stored.Length());
            foreach (var watcher in _watchers.ToArray())
                watcher.OnTextChanged(stored, 0, oldLength, stored.Length());
            TextChanged?.Invoke(this, new TextChangedEventArgs(stored.ToString(), 0, oldLength, stored.Length()));
            var editable = stored as IEditable;
            foreach (var watcher in _watchers.ToArray())
                watcher.AfterTextChanged(editable);
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(editable));
        }

        protected virtual void OnTextChanged(ICharSequence text, int start, int lengthBefore, int lengthAfter)
        {
        }

        public void SetTextColor(Color color) => TextColors = ColorStateList.ValueOf(color);

        public void SetTextColor(ColorStateList colors) => TextColors = colors;

        public void SetHintTextColor(Color color) => HintTextColors = ColorStateList.ValueOf(color);

        public void SetHintTextColor(ColorStateList colors) => HintTextColors = colors;

        public void SetLinkTextColor(Color color) => LinkTextColors = ColorStateList.ValueOf(color);

        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);

        public void SetTypeface(Typeface tf) => Typeface = tf;

        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf, style);

        /// <summary>
        /// The style is ignored in this stub; Android applies the text appearance's colour, size,
        /// typeface and similar attributes to the view.
        /// </summary>
        public void SetTextAppearance(int resId)
        {
        }

        public void SetTextAppearance(Context context, int resId)
        {
        }

        public void SetSingleLine() => SetSingleLine(true);

        public void SetSingleLine(bool singleLine) => MaxLines = singleLine ? 1 : int.MaxValue;

        public void SetAllCaps(bool allCaps) => AllCaps = allCaps;

        /// <summary>
        /// Only remembered in this stub; Android also makes the view focusable, clickable and
        /// long-clickable to match.
        /// </summary>
        public void SetTextIsSelectable(bool selectable) => _selectable = selectable;

        public void SetCursorVisible(bool visible)
        {
        }

        /// <summary>
        /// Only the minimum width is set in this stub; Android's setWidth fixes the width by
        /// setting both the minimum and the maximum to the given pixels.
        /// </summary>
        public void SetWidth(int pixels) => MinimumWidth = pixels;

        /// <summary>
        /// Only the minimum height is set in this stub; Android's setHeight sets both the minimum
        /// and the maximum height to the given pixels.
        /// </summary>
        public void SetHeight(int pixels) => MinimumHeight = pixels;

        public void SetRawInputType(InputTypes type) => InputType = type;

        private static Drawable Res(int id) => id == 0 ? null : new ResourceDrawable(id);

        public void SetSelection(int index) => SetSelection(index, index);

        public void SetSelection(int start, int stop)
        {
            if (start < 0 || stop > Text.Length)
                throw new IndexOutOfBoundsException($"setSpan ({start} ... {stop}) ends beyond length {Text.Length}");
            SelectionStart = start;
            SelectionEnd = stop;
        }

        /// <summary>A touch goes to the view's own handling, then to the movement method (the links of its text).</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            var handled = base.OnTouchEvent(e);
            return MovementMethod != null && _text is ISpannable spannable && Enabled && MovementMethod.OnTouchEvent(this, spannable, e) || handled;
        }

        /// <summary>Runs the editor action (the keyboard's action key): the listener, then EditorAction.</summary>
        public virtual void OnEditorAction(ImeAction actionCode) => PerformEditorAction(actionCode);

        /// <summary>Stand-in-only: the keyboard's action key pressed; returns whether it was handled.</summary>
        public bool PerformEditorAction(ImeAction actionCode)
        {
            if (_editorActionListener != null && _editorActionListener.OnEditorAction(this, actionCode, null))
                return true;
            // When neither the listener nor a handler takes the action, this stub just returns
            // false; Android then runs its default handling, moving focus for Next and hiding the
            // keyboard for Done.
            if (EditorAction == null)
                return false;
            var args = new EditorActionEventArgs(true, actionCode, null);
            EditorAction(this, args);
            return args.Handled;
        }

        private void ApplyTextAttributes(IAttributeSet attrs)
        {
            if (attrs == null)
                return;
            var text = attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "text");
            if (text != null)
                _text = new SpannableStringBuilder(LayoutInflater.ResolveText(text));
            var hint = attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "hint");
            if (hint != null)
                Hint = LayoutInflater.ResolveText(hint);
            // Only these five values are recognised in this stub; any other value, including
            // combined flags such as text with textCapSentences, leaves InputType unchanged, while
            // Android parses each flag.
            switch (attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "inputType"))
            {
                case "number": InputType = InputTypes.ClassNumber; break;
                case "phone": InputType = InputTypes.ClassPhone; break;
                case "textEmailAddress": InputType = InputTypes.ClassText | InputTypes.TextVariationEmailAddress; break;
                case "textPassword": InputType = InputTypes.ClassText | InputTypes.TextVariationPassword; break;
                case "text": InputType = InputTypes.ClassText; break;
            }
            if (int.TryParse(attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "maxLength"), out var maxLength))
                _filters = new IInputFilter[] { new InputFilterLengthFilter(maxLength) };
            if (int.TryParse(attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "maxLines"), out var maxLines))
                MaxLines = maxLines;
        }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2,
        }

        [Register("android/widget/TextView$OnEditorActionListener")]
        public interface IOnEditorActionListener : IJavaObject
        {
            bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e);
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }

            public ImeAction ActionId { get; }

            public KeyEvent Event { get; }
        }
    }
}

namespace Java.Lang
{
    [Register("java/lang/IndexOutOfBoundsException")]
    public class IndexOutOfBoundsException : RuntimeException
    {
        public IndexOutOfBoundsException(string message) : base(message)
        {
        }
    }
}
