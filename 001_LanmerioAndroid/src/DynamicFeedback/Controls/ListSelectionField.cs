using Android.Content;
using AndroidX.Lifecycle;
using Lanmerio.Common.DynamicFeedback;
using EBind;

namespace Lanmerio.Android.DynamicFeedback.Controls
{
    /// <summary>
    /// A choice field: not typed into; a click asks the form to open the list picker for it.
    /// </summary>
    public class ListSelectionField : InputFieldView
    {
        public ListSelectionField(Context context, DynamicFeedbackViewModel viewModel, FieldItemViewModel fieldItemViewModel, ILifecycleOwner viewLifecycleOwner) : base(context, fieldItemViewModel, viewLifecycleOwner)
        {
            Input.Focusable = false;

            Keep(new EBinding
            {
                () => Input.Enabled == viewModel.IsFieldEnabled(viewModel.SelectedCityName, fieldItemViewModel),
                { Input, nameof(Input.Click), () => viewModel.OnListPickerClicked(fieldItemViewModel) }
            }, viewLifecycleOwner);
        }
    }
}
