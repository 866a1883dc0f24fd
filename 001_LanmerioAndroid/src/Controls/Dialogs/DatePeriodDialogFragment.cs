/*
 * Dialog for choosing a from/to date period. OnCreateDialog builds an alert dialog around its own
 * inflated layout and keeps the two date fields; OnViewCreated binds their texts and clicks to the
 * view model. A field click asks the view model to open a calendar, which comes back through
 * OnOpenCalendar and shows a native date picker, and the picked date goes to SetValue for the
 * remembered point. OK calls ViewModel.Ok, the interval from OnOk is returned as the fragment
 * result, and the OK button's enabled state follows IsValid once the dialog is shown.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common.Calendar;
using Lanmerio.Common.Common.Calendar.Enums;
using Lanmerio.Common.Common.Calendar.Models;
using EBind;
using Java.Interop;
using DateTime = System.DateTime;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Lanmerio.Android.Controls.Dialogs
{
    class DatePeriodDialogFragment : BaseDialogFragment<DatePeriodViewModel>, DatePickerDialog.IOnDateSetListener, IDialogInterfaceOnShowListener
    {
        /// <summary>
        /// Records which end of the period the open picker edits; OnDateSet gets no point of its
        /// own and reads it from here.
        /// </summary>
        private IntervalPoint _intervalPointCLicked;
        private TextView _inputFrom;
        private TextView _inputTo;

        public DatePeriodDialogFragment(Func<Fragment, DatePeriodViewModel> newViewModel) : base(newViewModel)
        {
        }

        protected override int LayoutId => Resource.Layout.dialog_date_period;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The == expressions keep each field's text in step with the view-model text.
            new EBinding()
                .Add(() => _inputFrom.Text == ViewModel.FromText)
                .Add(() => _inputTo.Text == ViewModel.ToText)
                .Add(_inputFrom, nameof(View.Click), () => ViewModel.OpenCalendar(IntervalPoint.From))
                .Add(_inputTo, nameof(View.Click), () => ViewModel.OpenCalendar(IntervalPoint.To))
                .AutoDispose(ViewLifecycleOwner);

            ViewModel.OnOpenCalendar.SafeSubscribe(OnDateClicked, ViewLifecycleOwner);
            ViewModel.OnOk.SafeSubscribe(WriteResult, ViewLifecycleOwner);
        }

        public void OnShow(IDialogInterface dialog)
        {
            AndroidX.AppCompat.App.AlertDialog alertDialog = dialog as AndroidX.AppCompat.App.AlertDialog;
            // The positive button exists only after the dialog is shown, so its binding is made
            // here.
            var okButton = alertDialog!.GetButton((int)DialogButtonType.Positive);
            new EBinding()
                .Add(() => okButton.Enabled == ViewModel.IsValid)
                .AutoDispose(ViewLifecycleOwner);
        }

        private void WriteResult(DateTimeInterval period)
        {
            this.ReturnResult(period);
        }

        public override Dialog OnCreateDialog(Bundle? savedInstanceState)
        {
            // The base dialog is discarded; only the dialog built below is returned.
            base.OnCreateDialog(savedInstanceState);
            var dialogView = LayoutInflater.Inflate(Resource.Layout.dialog_date_period, null);
            _inputFrom = dialogView.FindViewById<TextView>(Resource.Id.input_from);
            _inputTo = dialogView.FindViewById<TextView>(Resource.Id.input_to);

            var dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(Context!)
                .SetTitle(ViewModel.Title)
                .SetMessage(ViewModel.Message)
                .SetPositiveButton(ViewModel.OkButtonText, (_, _) =>
                {
                    ViewModel.Ok();
                })
                .SetNegativeButton(ViewModel.CancelButtonText, (_, _) =>
                {
                })
                .SetView(dialogView)
                .Create();

            dialog.SetOnShowListener(this);
            dialog.SetCanceledOnTouchOutside(true);

            return dialog;
        }

        public void OnDateSet(DatePicker? view, int year, int month, int dayOfMonth)
        {
            // Picker months start at zero, so month 0 becomes January, 1.
            ViewModel.SetValue(new DateTime(year, month + 1, dayOfMonth), _intervalPointCLicked);
        }

        private void OnDateClicked(IntervalPoint point)
        {
            _intervalPointCLicked = point;
            var date = ViewModel.GetInitDateTime();
            var picker = new DatePickerDialog(Activity, this, date.Year, date.Month - 1, date.Day);
            // The initial date also becomes the latest date the picker allows.
            picker.DatePicker!.MaxDate = date.ToMillisecondsSinceUnixEpoch();
            picker.Show();
        }

        private Color GetDateColor(bool isFilterBlockVisible)
        {
            return isFilterBlockVisible
                ? Color.Rgb(0, 0, 0)
                : Color.Rgb(199, 199, 204);
        }
    }
}
