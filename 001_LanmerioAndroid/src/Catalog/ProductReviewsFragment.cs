/*
 * Shows every review of a product. The view model comes from the navigation parameter, and reviews
 * fill a RecyclerView from the view model's Reviews. EBinding keeps the rating line, progress,
 * retry and add-review button in step with the view model. Pressing add triggers AddReviewCommand
 * with the view model's navigation parameter; the view model answers through
 * NavigateToAddReviewCommand, which opens AddReviewFragment. All of it is tied to the view
 * lifecycle and ends when the view is destroyed.
 */
using System;
using System.Reactive.Disposables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Reviews;
using Lanmerio.Common.Ecom.Reviews.Model;
using Lanmerio.Common.Ecom.Reviews.ViewModels;
using Lanmerio.Common.Reviews;
using EBind;

namespace Lanmerio.Android.Catalog
{
    /// <summary>
    /// All reviews of a product, under its rating and the number of reviews.
    /// </summary>
    internal class ProductReviewsFragment : BaseToolbarFragment<ProductReviewsViewModel>
    {
        protected override int LayoutId => Resource.Layout.fragment_product_reviews;

        public ProductReviewsFragment(Func<ProductReviewsViewModel.Parameter, ProductReviewsViewModel> newViewModel)
            : base(fragment => newViewModel(fragment.RequireNavParam<ProductReviewsViewModel.Parameter>())) { }

        protected override bool HasNavigationButton() => true;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            ToolbarTitle = ViewModel.Title;

            var rating = view.FindViewById<TextView>(Resource.Id.product_reviews_rating);
            var list = view.FindViewById<RecyclerView>(Resource.Id.product_reviews_list);
            var progress = view.FindViewById<ProgressBar>(Resource.Id.product_reviews_progress);
            var retry = view.FindViewById<Button>(Resource.Id.product_reviews_retry);
            var addReview = view.FindViewById<Button>(Resource.Id.product_reviews_add);

            // Subscribed on the view lifecycle, so each new view subscribes afresh and the old
            // subscription ends with its view.
            ViewModel.NavigateToAddReviewCommand.SafeSubscribe(p => NavigateTo<AddReviewFragment, AddReviewViewModel.Parameter>(p, true), ViewLifecycleOwner);

            list.SetLayoutManager(new LinearLayoutManager(Context));
            var adapter = new ObservableRecyclerAdapter<Review, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.cell_ProductReview,
                BindViewHolderDelegate = OnBindReview
            };
            list.SetAdapter(adapter);

            // A missing Rate shows 0. The 0.# format keeps at most one decimal, so a rating of 4.5
            // reads "4.5" and 4.0 reads "4", followed by a middle dot and the count text.
            new EBinding
            {
                () => adapter.DataSource == ViewModel.Reviews,
                () => rating.Text == $"{(ViewModel.Rate == null ? 0 : ViewModel.Rate.Rating):0.#} · {ViewModel.ReviewCountString}",
                () => progress.Visibility == Converter.BoolToVisible(ViewModel.State == ProductReviewsViewModel.VisualState.InProgress),
                () => retry.Visibility == Converter.BoolToVisible(ViewModel.State == ProductReviewsViewModel.VisualState.Error),
                () => addReview.Text == ViewModel.AddReviewButtonTitle,
                () => addReview.Visibility == Converter.BoolToVisible(ViewModel.ReviewingIsAllowed),
                { retry, nameof(View.Click), ViewModel.Retry },
                { addReview, nameof(View.Click), () => ViewModel.AddReviewCommand.Trigger(ViewModel.AddReviewNavigationParameter) }
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        private void OnBindReview(CachingViewHolder holder, Review review, int position, CompositeDisposable disposable)
        {
            var reviewView = holder.FindCachedView<ReviewView>(Resource.Id.reviewView);
            // Holders are reused for other reviews, so the view is cleared before it takes this
            // one; the new subscriptions go into the disposable set passed in for this bind.
            reviewView.ClearSubscriptions();
            reviewView.Setup(review, ReviewView.Mode.Full, disposable);
        }
    }
}
