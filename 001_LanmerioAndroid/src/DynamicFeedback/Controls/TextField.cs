/*
 * Builds a plain text input for a form field and caps how many characters can be typed when the
 * field sets a maximum length.
 */
using Android.Content;
using Android.Text;
using AndroidX.Lifecycle;
using Lanmerio.Common.DynamicFeedback;

namespace Lanmerio.Android.DynamicFeedback.Controls
{
    /// <summary>
    /// A text field; its length is limited to the field's maximum.
    /// </summary>
    public class TextField : InputFieldView
    {
        public TextField(Context context, FieldItemViewModel fieldItemViewModel, ILifecycleOwner viewLifecycleOwner) : base(context, fieldItemViewModel, viewLifecycleOwner)
        {
            Input.InputType = InputTypes.ClassText;
            // A maximum of zero or less leaves the input unlimited.
            if (fieldItemViewModel.MaxLength > 0)
                Input.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(fieldItemViewModel.MaxLength) });
        }
    }
}
