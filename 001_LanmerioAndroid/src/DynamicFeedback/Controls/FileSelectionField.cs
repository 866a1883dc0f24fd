/*
 * A feedback form row with an attach button, a remove button and a text that lists the attached
 * files by name. Bindings keep the list and the remove button's visibility in step with the view
 * model, and they end with the form's view lifecycle.
 */
using Android.Content;
using AndroidX.Lifecycle;
using Lanmerio.Common.DynamicFeedback;
using AsyncAwaitBestPractices;
using EBind;

namespace Lanmerio.Android.DynamicFeedback.Controls
{
    /// <summary>
    /// Attaching pictures: one button picks a picture, the other removes those attached; the
    /// message shows the attached files.
    /// </summary>
    public class FileSelectionField : FeedbackFieldView
    {
        public FileSelectionField(Context context, DynamicFeedbackViewModel viewModel, ILifecycleOwner viewLifecycleOwner) : base(context)
        {
            Show(Button, MessageView);
            Button.Text = context.GetString(Resource.String.dynamic_feedback_attach_file);
            SecondButton.Text = context.GetString(Resource.String.dynamic_feedback_remove_files);

            // The remove button is visible only while HasMediaFiles is true. The upload task is
            // started and not awaited, so a click returns at once.
            Keep(new EBinding
            {
                () => MessageView.Text == FileNames(viewModel.MediaFiles.Count, viewModel),
                () => SecondButton.Visibility == (viewModel.HasMediaFiles ? global::Android.Views.ViewStates.Visible : global::Android.Views.ViewStates.Gone),
                { Button, nameof(Button.Click), () => viewModel.UploadImage().SafeFireAndForget() },
                { SecondButton, nameof(SecondButton.Click), viewModel.OnRemoveMediaFilesClicked }
            }, viewLifecycleOwner);
        }

        /// <summary>
        /// Keeps only the file name of each path, one per line: /a/img1.jpg and /b/img2.png give
        /// img1.jpg and img2.png. No files give an empty string. count only sizes the list.
        /// </summary>
        private static string FileNames(int count, DynamicFeedbackViewModel viewModel)
        {
            var names = new System.Collections.Generic.List<string>(count);
            foreach (var file in viewModel.MediaFiles)
                names.Add(System.IO.Path.GetFileName(file.Path));
            return string.Join("\n", names);
        }
    }
}
