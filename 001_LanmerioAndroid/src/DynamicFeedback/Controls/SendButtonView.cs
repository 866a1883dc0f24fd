using Android.Content;
using AndroidX.Lifecycle;
using Lanmerio.Common.DynamicFeedback;
using EBind;

namespace Lanmerio.Android.DynamicFeedback.Controls
{
    /// <summary>
    /// The end of the form: the consent check box and the send button, enabled once consent is
    /// given.
    /// </summary>
    public class SendButtonView : FeedbackFieldView
    {
        public SendButtonView(Context context, DynamicFeedbackViewModel viewModel, ILifecycleOwner viewLifecycleOwner) : base(context)
        {
            Show(CheckView, Button);
            Button.Text = context.GetString(Resource.String.dynamic_feedback_send);

            Keep(new EBinding
            {
                () => CheckView.Text == viewModel.AcceptanceText.Text,
                () => CheckView.Checked == viewModel.IsUserAgreed,
                () => Button.Enabled == viewModel.IsUserAgreed,
                { Button, nameof(Button.Click), viewModel.OnSendClicked }
            }, viewLifecycleOwner);
        }
    }
}
