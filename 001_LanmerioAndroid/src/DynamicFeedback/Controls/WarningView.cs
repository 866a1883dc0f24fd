/*
 * A feedback form row that shows only a message, copied once from the view model's warning text
 * when the row is built, so later changes to that text do not appear.
 */
using Android.Content;
using AndroidX.Lifecycle;
using Lanmerio.Common.DynamicFeedback;

namespace Lanmerio.Android.DynamicFeedback.Controls
{
    /// <summary>
    /// The reminder to check the contact data.
    /// </summary>
    public class WarningView : FeedbackFieldView
    {
        public WarningView(Context context, DynamicFeedbackViewModel viewModel, ILifecycleOwner viewLifecycleOwner) : base(context)
        {
            Show(MessageView);
            MessageView.Text = viewModel.WarningViewMessage;
        }
    }
}
