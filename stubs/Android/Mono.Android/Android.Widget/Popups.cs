// Stand-in for the Android host (Mono.Android): PopupWindow, DatePicker and DatePickerDialog. A shown popup
// is a window over the screen (a dialog's window, so the top one: back dismisses it); a date dialog hands the date it was opened with to its
// listener when the stand-in-only PerformDateSet is called (nobody picks a date on this host).
using System;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    [Register("android/widget/PopupWindow")]
    public class PopupWindow : Java.Lang.Object
    {
        private IOnDismissListener _dismissListener;
        private Dialog _window;

        public PopupWindow()
        {
        }

        public PopupWindow(Context context)
        {
        }

        public PopupWindow(View contentView, int width, int height) : this(contentView, width, height, false)
        {
        }

        public PopupWindow(View contentView, int width, int height, bool focusable)
        {
            ContentView = contentView;
            Width = width;
            Height = height;
            Focusable = focusable;
        }

        public View ContentView { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public bool Focusable { get; set; }

        public bool OutsideTouchable { get; set; }

        public bool Touchable { get; set; } = true;

        public bool IsShowing { get; private set; }

        public float Elevation { get; set; }

        public event EventHandler DismissEvent;

        /// <summary>
        /// The background is dropped in this stub; Android keeps the drawable and draws it behind
        /// the content.
        /// </summary>
        public void SetBackgroundDrawable(Drawable background)
        {
        }

        public void SetOnDismissListener(IOnDismissListener listener) => _dismissListener = listener;

        public void ShowAsDropDown(View anchor) => Show(anchor);

        /// <summary>
        /// The offsets and gravity are ignored in this stub, which shows the content in a dialog;
        /// Android places the popup below the anchor, shifted by xoff and yoff.
        /// </summary>
        public void ShowAsDropDown(View anchor, int xoff, int yoff) => Show(anchor);

        public void ShowAsDropDown(View anchor, int xoff, int yoff, GravityFlags gravity) => Show(anchor);

        /// <summary>
        /// Each call opens a new dialog in this stub, even while one is showing; Android's
        /// showAsDropDown returns without doing anything if the popup is already showing or has no
        /// content view.
        /// </summary>
        private void Show(View anchor)
        {
            IsShowing = true;
            _window = new Dialog(anchor.Context);
            _window.SetContentView(ContentView);
            _window.DismissEvent += (sender, e) => Dismiss();
            _window.Show();
        }

        public void Update(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public virtual void Dismiss()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            _window.Dismiss();
            _dismissListener?.OnDismiss();
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        [Register("android/widget/PopupWindow$OnDismissListener")]
        public interface IOnDismissListener : IJavaObject
        {
            void OnDismiss();
        }
    }

    [Register("android/widget/DatePicker")]
    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context)
        {
        }

        public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int Year { get; private set; }

        public int Month { get; private set; }

        public int DayOfMonth { get; private set; }

        /// <summary>
        /// MaxDate is only stored in this stub; Android also moves the shown date back to the
        /// maximum when it lies beyond it.
        /// </summary>
        public long MaxDate { get; set; }

        public DateTime DateTime
        {
            get => new DateTime(Year, Month + 1, DayOfMonth);
            set => UpdateDate(value.Year, value.Month - 1, value.Day);
        }

        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            Year = year;
            Month = month;
            DayOfMonth = dayOfMonth;
        }
    }
}

namespace Android.App
{
    [Register("android/app/DatePickerDialog")]
    public class DatePickerDialog : Dialog
    {
        private readonly IOnDateSetListener _listener;

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
        {
            _listener = listener;
            DatePicker = new Android.Widget.DatePicker(context);
            DatePicker.UpdateDate(year, month, dayOfMonth);
        }

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : this(context, (IOnDateSetListener)null, year, monthOfYear, dayOfMonth)
        {
            DateSet += callBack;
        }

        public DatePickerDialog(Context context, int themeResId, IOnDateSetListener listener, int year, int monthOfYear, int dayOfMonth) : this(context, listener, year, monthOfYear, dayOfMonth)
        {
        }

        public Android.Widget.DatePicker DatePicker { get; }

        public event EventHandler<DateSetEventArgs> DateSet;

        /// <summary>Stand-in-only: the user confirms the date the picker shows.</summary>
        public void PerformDateSet()
        {
            _listener?.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth);
            DateSet?.Invoke(this, new DateSetEventArgs(DatePicker.DateTime));
            Dismiss();
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date) => Date = date;

            public DateTime Date { get; }
        }

        [Register("android/app/DatePickerDialog$OnDateSetListener")]
        public interface IOnDateSetListener : IJavaObject
        {
            void OnDateSet(Android.Widget.DatePicker view, int year, int month, int dayOfMonth);
        }
    }
}
