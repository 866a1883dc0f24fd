/*
 * Collects a product review. The view model is built from the navigation parameter, and fixed
 * texts are set once. EBinding ties the errors, the comment, the terms check box, the send button
 * and each star to the view model. Sending goes through SendReviewCommand; the view model closes
 * the screen by triggering CloseCommand, which pops this fragment off the back stack. All view
 * bindings end when the view is destroyed.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Reviews;
using EBind;

namespace Lanmerio.Android.Reviews
{
    /// <summary>
    /// Writing a review of a product: the stars, the comment, the publication rules and the send
    /// button; the screen closes once the review is sent.
    /// </summary>
    internal class AddReviewFragment : BaseToolbarFragment<AddReviewViewModel>
    {
        protected override int LayoutId => Resource.Layout.fragment_add_review;

        public AddReviewFragment(Func<AddReviewViewModel.Parameter, AddReviewViewModel> newViewModel)
            : base(fragment => newViewModel(fragment.RequireNavParam<AddReviewViewModel.Parameter>())) { }

        protected override bool HasNavigationButton() => true;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Subscribed in OnCreate with the fragment as owner, so the close handling lasts the
            // whole fragment life, not just one view.
            ViewModel.CloseCommand.SafeSubscribe(_ => ParentFragmentManager.PopBackStack(), this);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            ToolbarTitle = ViewModel.Title;

            var product = view.FindViewById<TextView>(Resource.Id.add_review_product);
            var rateText = view.FindViewById<TextView>(Resource.Id.add_review_rate_text);
            var stars = view.FindViewById<ViewGroup>(Resource.Id.add_review_stars);
            var ratingError = view.FindViewById<TextView>(Resource.Id.add_review_rating_error);
            var comment = view.FindViewById<EditText>(Resource.Id.add_review_comment);
            var commentError = view.FindViewById<TextView>(Resource.Id.add_review_comment_error);
            var terms = view.FindViewById<CheckBox>(Resource.Id.add_review_terms);
            var sendButton = view.FindViewById<Button>(Resource.Id.add_review_send);

            // These texts are set once and do not follow later view model changes.
            product.Text = ViewModel.ProductName;
            rateText.Text = ViewModel.RateProductText;
            comment.Hint = ViewModel.CommentText;
            terms.AddLinkedText(ViewModel.ReviewRulesLinkedText);

            // The comment line puts the view model on the left, unlike the other lines, so Comment
            // is set from the typed text.
            var binding = new EBinding
            {
                () => ratingError.Text == ViewModel.RatingErrorText,
                () => ratingError.Visibility == Converter.BoolToVisible(ViewModel.RatingErrorVisibility),
                () => ViewModel.Comment == comment.Text,
                () => commentError.Text == ViewModel.CommentErrorText,
                () => commentError.Visibility == Converter.BoolToVisible(ViewModel.CommentErrorVisibility),
                () => sendButton.Text == ViewModel.SendReviewButtonText,
                () => sendButton.Enabled == ViewModel.SendReviewButtonEnabled,
                { terms, nameof(CheckBox.CheckedChange), () => ViewModel.OnAcceptanceTap(terms.Checked) },
                { sendButton, nameof(View.Click), ViewModel.SendReviewCommand.Trigger }
            };

            // The n-th star sets a rating of n and is shown selected up to the rating.
            for (var i = 0; i < stars.ChildCount; i++)
            {
                var star = stars.GetChildAt(i);
                // A fresh variable on each pass; capturing i instead would give every star the
                // final value of i, since a for loop shares one i across passes. With five stars,
                // the third star sets a rating of 3, and a rating of 3 selects the first three.
                var rating = i + 1;
                binding.Add(star, nameof(View.Click), () => ViewModel.Rating = rating);
                binding.Add(() => star.Selected == (ViewModel.Rating >= rating));
            }

            // The star bindings were added to this same binding, so they end with the view like
            // the rest.
            binding.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }
    }
}
