using Android.Content;
using AndroidX.Lifecycle;
using Lanmerio.Common.DynamicFeedback;
using EBind;

namespace Lanmerio.Android.DynamicFeedback.Controls
{
    /// <summary>
    /// A note above the product fields: the text the form put in the field's name.
    /// </summary>
    public class InfoView : FeedbackFieldView
    {
        public InfoView(Context context, FieldItemViewModel fieldItemViewModel, ILifecycleOwner viewLifecycleOwner) : base(context)
        {
            Show(MessageView);

            Keep(new EBinding
            {
                () => MessageView.Text == fieldItemViewModel.Hint
            }, viewLifecycleOwner);
        }
    }
}
