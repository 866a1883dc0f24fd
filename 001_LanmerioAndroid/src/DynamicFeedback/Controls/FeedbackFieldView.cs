using Lanmerio.Android.Base;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Lifecycle;
using Lanmerio.Android.Extensions;
using Google.Android.Material.TextField;
using EBind;

namespace Lanmerio.Android.DynamicFeedback.Controls
{
    /// <summary>
    /// A row of the feedback form: a title, a message, an input, a check box and two buttons, of
    /// which each control shows the ones it uses.
    /// </summary>
    public abstract class FeedbackFieldView : LinearLayout
    {
        protected FeedbackFieldView(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
            Inflate(context, Resource.Layout.dynamic_feedback_field, this);

            TitleView = FindViewById<TextView>(Resource.Id.feedbackFieldTitle)!;
            MessageView = FindViewById<TextView>(Resource.Id.feedbackFieldMessage)!;
            InputLayout = FindViewById<TextInputLayout>(Resource.Id.feedbackFieldInputLayout)!;
            Input = FindViewById<TextInputEditText>(Resource.Id.feedbackFieldInput)!;
            CheckView = FindViewById<CheckBox>(Resource.Id.feedbackFieldCheck)!;
            Button = FindViewById<Button>(Resource.Id.feedbackFieldButton)!;
            SecondButton = FindViewById<Button>(Resource.Id.feedbackFieldSecondButton)!;

            foreach (var view in new View[] { TitleView, MessageView, InputLayout, CheckView, Button, SecondButton })
                view.Visibility = ViewStates.Gone;
        }

        protected TextView TitleView { get; }

        protected TextView MessageView { get; }

        protected TextInputLayout InputLayout { get; }

        protected TextInputEditText Input { get; }

        protected CheckBox CheckView { get; }

        protected Button Button { get; }

        protected Button SecondButton { get; }

        protected static void Show(params View[] views)
        {
            foreach (var view in views)
                view.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// The bindings of a control end with the view lifecycle of the form.
        /// </summary>
        protected static void Keep(EBinding binding, ILifecycleOwner viewLifecycleOwner) =>
            binding.AutoDispose(viewLifecycleOwner, Lifecycle.Event.OnDestroy);
    }
}
