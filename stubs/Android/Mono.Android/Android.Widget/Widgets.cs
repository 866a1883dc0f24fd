// Stand-in for the Android host (Mono.Android): the common widgets. Each keeps what is set on it; a
// compound button's Checked raises CheckedChange (a click toggles it, as a tap does); a seek bar's
// Progress raises ProgressChanged; an image view keeps its drawable or resource id.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    [Register("android/widget/Button")]
    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Clickable = true;
        }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "clickable") != "false";
        }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    [Register("android/widget/EditText")]
    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Focusable = true;
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Focusable = true;
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    [Register("android/widget/AutoCompleteTextView")]
    public class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context) : base(context)
        {
        }

        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public IListAdapter Adapter { get; set; }

        public void SetAdapter(IListAdapter adapter) => Adapter = adapter;
    }

    [Register("android/widget/CheckedTextView")]
    public class CheckedTextView : TextView
    {
        public CheckedTextView(Context context) : base(context)
        {
        }

        public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool Checked { get; set; }
    }

    [Register("android/widget/CompoundButton")]
    public abstract class CompoundButton : Button, ICheckable
    {
        private bool _checked;
        private IOnCheckedChangeListener _listener;

        protected CompoundButton(Context context) : base(context)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _checked = attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "checked") == "true";
        }

        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                _listener?.OnCheckedChanged(this, value);
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual void Toggle() => Checked = !Checked;

        /// <summary>A tap toggles the button, then raises Click.</summary>
        public override bool PerformClick()
        {
            // A disabled button ignores the click in this stub; Android's performClick toggles and
            // calls the click listener even on a disabled view, since being disabled only blocks
            // touch input.
            if (!Enabled)
                return false;
            Toggle();
            base.PerformClick();
            // Always true in this stub; Android returns whether a click listener ran.
            return true;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) => IsChecked = isChecked;

            public bool IsChecked { get; }
        }

        [Register("android/widget/CompoundButton$OnCheckedChangeListener")]
        public interface IOnCheckedChangeListener : IJavaObject
        {
            void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
        }
    }

    [Register("android/widget/Checkable")]
    public interface ICheckable : IJavaObject
    {
        bool Checked { get; set; }

        void Toggle();
    }

    [Register("android/widget/CheckBox")]
    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected CheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    [Register("android/widget/RadioButton")]
    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected RadioButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>A radio button is checked by a tap, never unchecked by one.</summary>
        public override void Toggle()
        {
            if (!Checked)
                Checked = true;
        }
    }

    [Register("android/widget/Switch")]
    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context)
        {
        }

        public Switch(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected Switch(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    [Register("android/widget/ToggleButton")]
    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context)
        {
        }

        public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    [Register("android/widget/ImageView")]
    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var src = Android.Content.Res.ResourceTable.ResolveReference(attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "src"));
            if (src != 0)
                SetImageResource(src);
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Drawable Drawable { get; private set; }

        /// <summary>Stand-in-only: the resource id of the image set from a resource (0 if none).</summary>
        public int ImageResourceId { get; private set; }

        public Bitmap ImageBitmap { get; private set; }

        public int ImageAlpha { get; set; } = 255;

        public ScaleType ScaleType { get; set; } = ScaleType.FitCenter;

        public virtual void SetImageResource(int resId)
        {
            ImageResourceId = resId;
            ImageBitmap = null;
            Drawable = resId == 0 ? null : new ResourceDrawable(resId);
        }

        public virtual void SetImageDrawable(Drawable drawable)
        {
            ImageResourceId = (drawable as ResourceDrawable)?.ResourceId ?? 0;
            ImageBitmap = (drawable as BitmapDrawable)?.Bitmap;
            Drawable = drawable;
        }

        public virtual void SetImageBitmap(Bitmap bm)
        {
            ImageResourceId = 0;
            ImageBitmap = bm;
            Drawable = bm == null ? null : new BitmapDrawable(Resources, bm);
        }
    }

    [Register("android/widget/ImageView$ScaleType")]
    public sealed class ScaleType : Java.Lang.Object
    {
        private readonly string _name;

        private ScaleType(string name) => _name = name;

        public static ScaleType Center { get; } = new ScaleType("CENTER");
        public static ScaleType CenterCrop { get; } = new ScaleType("CENTER_CROP");
        public static ScaleType CenterInside { get; } = new ScaleType("CENTER_INSIDE");
        public static ScaleType FitCenter { get; } = new ScaleType("FIT_CENTER");
        public static ScaleType FitEnd { get; } = new ScaleType("FIT_END");
        public static ScaleType FitStart { get; } = new ScaleType("FIT_START");
        public static ScaleType Matrix { get; } = new ScaleType("MATRIX");

        public override string ToString() => _name;
    }

    [Register("android/widget/ImageButton")]
    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
            Clickable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected ImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    [Register("android/widget/ProgressBar")]
    public class ProgressBar : View
    {
        private int _progress;

        public ProgressBar(Context context) : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected ProgressBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual int Progress
        {
            get => _progress;
            set => SetProgress(value, false);
        }

        /// <summary>
        /// Max and Min are only stored in this stub; Android also pulls Progress inside the new
        /// range when it falls outside and refreshes the bar.
        /// </summary>
        public virtual int Max { get; set; } = 100;

        public virtual int Min { get; set; }

        public Drawable ProgressDrawable { get; set; }

        public void SetProgress(int progress, bool animate)
        {
            var value = Math.Max(Min, Math.Min(Max, progress));
            if (value == _progress)
                return;
            _progress = value;
            OnProgressRefresh(value, false);
        }

        internal virtual void OnProgressRefresh(int progress, bool fromUser)
        {
        }
    }

    [Register("android/widget/AbsSeekBar")]
    public abstract class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context) : base(context)
        {
        }

        protected AbsSeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AbsSeekBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    [Register("android/widget/SeekBar")]
    public class SeekBar : AbsSeekBar
    {
        private IOnSeekBarChangeListener _listener;

        public SeekBar(Context context) : base(context)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected SeekBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;

        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

        /// <summary>Stand-in-only: the user drags the thumb to this progress.</summary>
        public void Drag(int progress)
        {
            _listener?.OnStartTrackingTouch(this);
            StartTrackingTouch?.Invoke(this, new StartTrackingTouchEventArgs(this));
            _fromUser = true;
            Progress = progress;
            _fromUser = false;
            _listener?.OnStopTrackingTouch(this);
            StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this));
        }

        private bool _fromUser;

        internal override void OnProgressRefresh(int progress, bool fromUser)
        {
            _listener?.OnProgressChanged(this, progress, _fromUser);
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, progress, _fromUser));
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }

            public int Progress { get; }

            public bool FromUser { get; }
        }

        public class StartTrackingTouchEventArgs : EventArgs
        {
            public StartTrackingTouchEventArgs(SeekBar seekBar) => SeekBar = seekBar;

            public SeekBar SeekBar { get; }
        }

        public class StopTrackingTouchEventArgs : EventArgs
        {
            public StopTrackingTouchEventArgs(SeekBar seekBar) => SeekBar = seekBar;

            public SeekBar SeekBar { get; }
        }

        [Register("android/widget/SeekBar$OnSeekBarChangeListener")]
        public interface IOnSeekBarChangeListener : IJavaObject
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);

            void OnStartTrackingTouch(SeekBar seekBar);

            void OnStopTrackingTouch(SeekBar seekBar);
        }
    }

    [Register("android/widget/RatingBar")]
    public class RatingBar : AbsSeekBar
    {
        private float _rating;

        public RatingBar(Context context) : base(context)
        {
        }

        public RatingBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected RatingBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int NumStars { get; set; } = 5;

        public float StepSize { get; set; } = 0.5f;

        public float Rating
        {
            get => _rating;
            set
            {
                // The rating is stored as given in this stub, not tied to Progress; Android keeps
                // the rating as progress, so it is clamped to NumStars and rounded to StepSize.
                if (_rating == value)
                    return;
                _rating = value;
                RatingBarChange?.Invoke(this, new RatingBarChangeEventArgs(this, value, false));
            }
        }

        public event EventHandler<RatingBarChangeEventArgs> RatingBarChange;

        public class RatingBarChangeEventArgs : EventArgs
        {
            public RatingBarChangeEventArgs(RatingBar ratingBar, float rating, bool fromUser)
            {
                RatingBar = ratingBar;
                Rating = rating;
                FromUser = fromUser;
            }

            public RatingBar RatingBar { get; }

            public float Rating { get; }

            public bool FromUser { get; }
        }
    }

    [Register("android/widget/Toast")]
    public class Toast : Java.Lang.Object
    {
        private readonly string _text;

        private Toast(string text) => _text = text;

        /// <summary>Printed to the console: this host has no screen.</summary>
        public void Show() => Console.WriteLine("[Toast] " + _text);
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    [Register("android/widget/Space")]
    public sealed class Space : View
    {
        public Space(Context context) : base(context)
        {
        }

        public Space(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    [Register("android/view/ViewStub")]
    public sealed class ViewStub : View
    {
        private readonly int _layout;

        public ViewStub(Context context) : base(context)
        {
        }

        public ViewStub(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _layout = Android.Content.Res.ResourceTable.ResolveReference(attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "layout"));
            LayoutResource = _layout;
        }

        public int LayoutResource { get; set; }

        public View Inflate()
        {
            // A stub with no parent fails here with a null reference or invalid cast; Android
            // throws IllegalStateException for a ViewStub without a ViewGroup parent, and it also
            // gives the inflated view the stub's inflated id, which this stub does not.
            var parent = (ViewGroup)Parent;
            var index = parent.IndexOfChild(this);
            var view = LayoutInflater.From(Context).Inflate(LayoutResource, parent, false);
            parent.RemoveViewAt(index);
            parent.AddView(view, index, LayoutParameters);
            return view;
        }
    }
}
