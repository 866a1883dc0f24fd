using Android.Content;
using AndroidX.Lifecycle;
using Lanmerio.Common.DynamicFeedback;
using EBind;

namespace Lanmerio.Android.DynamicFeedback.Controls
{
    /// <summary>
    /// A form field typed into: the input follows the field's text both ways and shows its hint and
    /// error.
    /// </summary>
    public abstract class InputFieldView : FeedbackFieldView
    {
        protected InputFieldView(Context context, FieldItemViewModel fieldItemViewModel, ILifecycleOwner viewLifecycleOwner) : base(context)
        {
            Field = fieldItemViewModel;
            Show(InputLayout);

            Keep(new EBinding
            {
                () => InputLayout.Hint == fieldItemViewModel.Hint,
                () => InputLayout.Error == (fieldItemViewModel.Error ? fieldItemViewModel.ErrorText : null),
                () => Input.Text == fieldItemViewModel.Text
            }, viewLifecycleOwner);
        }

        protected FieldItemViewModel Field { get; }
    }
}
