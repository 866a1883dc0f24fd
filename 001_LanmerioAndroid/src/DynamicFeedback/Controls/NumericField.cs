using Android.Content;
using Android.Text;
using AndroidX.Lifecycle;
using Lanmerio.Common.DynamicFeedback;

namespace Lanmerio.Android.DynamicFeedback.Controls
{
    /// <summary>
    /// A number field: whole numbers, or decimals for a Float field.
    /// </summary>
    public class NumericField : InputFieldView
    {
        public NumericField(Context context, FieldItemViewModel fieldItemViewModel, ILifecycleOwner viewLifecycleOwner) : base(context, fieldItemViewModel, viewLifecycleOwner)
        {
            Input.InputType = fieldItemViewModel.FieldType == FieldType.Float
                ? InputTypes.ClassNumber | InputTypes.NumberFlagDecimal
                : InputTypes.ClassNumber;
        }
    }
}
