/*
 * A four-box PIN entry control that takes typing in one hidden EditText (InputField) and mirrors
 * its text one character per visible box. Every change to InputField rewrites all boxes and hides
 * every cursor. After that it either shows the blinking cursor at the next empty box or, once the
 * text reaches the box count, joins the boxes and passes the string to ResultListener. Touches and
 * focus requests on the control are redirected to InputField and open the soft keyboard, so the
 * visible boxes never take input themselves.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Util;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;

namespace Lanmerio.Android.Controls.PinEntryView
{
    [Register("lanmerio.PinEntryView")]
    sealed class PinEntryView : FrameLayout, TextView.IOnEditorActionListener
    {
        List<(EditText input, View cursor)> _inputsWithCursors;

        /// <summary>
        /// Cursor blink: fades from opaque to transparent in 10 ms after a 480 ms offset and
        /// reverses on each repeat. A RepeatCount of -1 repeats without end.
        /// </summary>
        readonly Animation _alphaAnimation = new AlphaAnimation(1f, 0f)
        {
            Duration = 10,
            RepeatMode = RepeatMode.Reverse,
            StartOffset = 480,
            StartTime = 0,
            RepeatCount = -1,
        };

        public EditText InputField { get; private set; }
        /// <summary>
        /// Equals the number of box and cursor pairs built in Initialize, which is four.
        /// </summary>
        int PinMaxLength => _inputsWithCursors.Count;

        public IOnPinEnteringResultListener ResultListener { get; set; }

        public string Placeholder
        {
            // Read from the first box only, because the setter gives every box the same hint.
            get => _inputsWithCursors[0].input.Hint;
            set
            {
                foreach (var tuple in _inputsWithCursors)
                {
                    tuple.input.Hint = value;
                }
            }
        }

        protected PinEntryView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public PinEntryView(Context context) : base(context)
        {
            Initialize(context);
        }

        public PinEntryView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public PinEntryView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(context);
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            foreach (var input in _inputsWithCursors)
            {
                input.input.TextChanged -= TextChanged;
            }
        }

        /// <summary>
        /// Returning true takes every touch from the child views, so a tap anywhere on the control
        /// refocuses InputField instead of a box.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            FocusEditTextAndOpenKeyboard();
            return true;
        }

        /// <summary>
        /// Focus is always moved to the hidden InputField instead of a box, and success is
        /// reported.
        /// </summary>
        public override bool RequestFocus([GeneratedEnum] FocusSearchDirection direction, global::Android.Graphics.Rect previouslyFocusedRect)
        {
            FocusEditTextAndOpenKeyboard();
            return true;
        }

        /// <summary>
        /// Cursors are hidden and boxes cleared first. Clearing InputField last raises TextChanged,
        /// which rewrites the boxes and shows the cursor on the first box again.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < _inputsWithCursors.Count; i++)
            {
                UnfocusInput(i);
                _inputsWithCursors[i].input.Text = string.Empty;
            }
            
            InputField.Text = string.Empty;
        }

        void Initialize(Context context)
        {
            var contentView = Inflate(context, Resource.Layout.pin_entry_view, this);

            _inputsWithCursors = new List<(EditText, View)>
            {
                (contentView.FindViewById<EditText>(Resource.Id.et_pin_entry_1), contentView.FindViewById(Resource.Id.view_pin_entry_1)),
                (contentView.FindViewById<EditText>(Resource.Id.et_pin_entry_2), contentView.FindViewById(Resource.Id.view_pin_entry_2)),
                (contentView.FindViewById<EditText>(Resource.Id.et_pin_entry_3), contentView.FindViewById(Resource.Id.view_pin_entry_3)),
                (contentView.FindViewById<EditText>(Resource.Id.et_pin_entry_4), contentView.FindViewById(Resource.Id.view_pin_entry_4)),
            };

            InputField = contentView.FindViewById<EditText>(Resource.Id.et_pin_entry);
            InputField.SetOnEditorActionListener(this);
            InputField.TextChanged += TextChanged;
        }

        void FocusEditTextAndOpenKeyboard()
        {
            // With two characters typed the cursor goes on box index 2; a full PIN shows no
            // cursor.
            if (InputField.Text.Length < PinMaxLength)
            {
                FocusInput(InputField.Text.Length);
            }

            InputField.RequestFocus();
            InputMethodManager.FromContext(Context).ShowSoftInput(InputField, ShowFlags.Implicit);
        }

        void TextChanged(object sender, global::Android.Text.TextChangedEventArgs e)
        {
            for (int i = 0; i < _inputsWithCursors.Count; i++)
            {
                UnfocusInput(i);

                // For InputField "12" the boxes get "1", "2", "", "" and the cursor then goes to
                // index 2. Text longer than four characters still fills only the four boxes.
                _inputsWithCursors[i].input.Text = i < InputField.Text.Length
                    ? InputField.Text.Substring(i, 1)
                    : string.Empty;
            }

            if (InputField.Text.Length >= PinMaxLength)
            {
                OnResult();
            }
            else
            {
                FocusInput(InputField.Text.Length);
            }
        }

        /// <summary>
        /// Built from the boxes rather than from InputField, so the result has at most four
        /// characters.
        /// </summary>
        void OnResult()
        {
            string result = string.Empty;
            foreach (var tuple in _inputsWithCursors)
            {
                result += tuple.input.Text;
            }

            ResultListener?.OnResult(result);
        }

        /// <summary>
        /// Returning true consumes every keyboard action, such as Done, so the keyboard's default
        /// handling for it does not run.
        /// </summary>
        bool TextView.IOnEditorActionListener.OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
        {
            return true;
        }

        /// <summary>
        /// Starts the blink on the chosen cursor and makes it visible; the index must be below
        /// PinMaxLength.
        /// </summary>
        void FocusInput(int index)
        {
            _inputsWithCursors[index].cursor.StartAnimation(_alphaAnimation);
            _inputsWithCursors[index].cursor.Visibility = ViewStates.Visible;
        }

        void UnfocusInput(int index)
        {
            _inputsWithCursors[index].cursor.ClearAnimation();
            _inputsWithCursors[index].cursor.Visibility = ViewStates.Gone;
        }
    }
}
