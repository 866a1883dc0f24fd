using System;
using Android.App;
using Android.Content;
using AndroidX.Lifecycle;
using Lanmerio.Common.DynamicFeedback;
using EBind;

namespace Lanmerio.Android.DynamicFeedback.Controls
{
    /// <summary>
    /// A date (or date and time) field: not typed into; a click opens a date picker and the chosen
    /// date becomes the field's text.
    /// </summary>
    public class DateField : InputFieldView
    {
        public DateField(Context context, DynamicFeedbackViewModel viewModel, FieldItemViewModel fieldItemViewModel, ILifecycleOwner viewLifecycleOwner) : base(context, fieldItemViewModel, viewLifecycleOwner)
        {
            var withTime = fieldItemViewModel.FieldType == FieldType.DateTime;
            Input.Focusable = false;
            Input.Hint = withTime ? viewModel.DateTimePlaceholder : viewModel.DatePlaceholder;

            Keep(new EBinding
            {
                { Input, nameof(Input.Click), () => PickDate(withTime) }
            }, viewLifecycleOwner);
        }

        private void PickDate(bool withTime)
        {
            var now = DateTime.Now;
            // The picker's month is zero-based.
            var dialog = new DatePickerDialog(Context, (_, e) =>
            {
                var date = e.Date;
                Field.Text = withTime
                    ? new DateTime(date.Year, date.Month, date.Day, now.Hour, now.Minute, 0).ToString("dd.MM.yy, HH:mm")
                    : date.ToString("dd.MM.yy");
            }, now.Year, now.Month - 1, now.Day);
            dialog.Show();
        }
    }
}
