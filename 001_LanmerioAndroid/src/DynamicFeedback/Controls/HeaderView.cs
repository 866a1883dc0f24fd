using Android.Content;
using AndroidX.Lifecycle;
using Lanmerio.Common.DynamicFeedback;
using EBind;

namespace Lanmerio.Android.DynamicFeedback.Controls
{
    /// <summary>
    /// The head of the form: the greeting, and the category and topic choice when the form asks
    /// for them.
    /// </summary>
    public class HeaderView : FeedbackFieldView
    {
        public HeaderView(Context context, DynamicFeedbackViewModel viewModel, ILifecycleOwner viewLifecycleOwner) : base(context)
        {
            Show(TitleView);

            Keep(new EBinding
            {
                () => TitleView.Text == viewModel.GreetingsString
            }, viewLifecycleOwner);

            if (viewModel.WithTopicAndCategory)
            {
                var categoriesAndTopics = new CategoriesAndTopicsWidget(context);
                AddView(categoriesAndTopics);
                categoriesAndTopics.Setup(viewModel, viewLifecycleOwner);
            }
        }
    }
}
