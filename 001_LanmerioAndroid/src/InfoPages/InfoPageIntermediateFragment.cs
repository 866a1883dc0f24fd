/*
 * Shows a list of info-page entries, switches between loading, content and error panels from the
 * view model's state, and opens a detail page when an entry is tapped. The base constructor builds
 * the view model from the navigation parameter. OnCreate subscribes NavigateNext to
 * NavigateNextCommand for the whole life of the fragment. OnViewCreated wires views and bindings
 * that are tied to the view's lifecycle. Each row's click passes that row's slug to
 * NavigateNextClick, and NavigateNext runs whenever the command emits a parameter.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.Reactive.Disposables;
using Android.Content;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.InfoPages.Models;
using EBind;
using VisibilitySwitch;
using Lanmerio.Android.LoyaltyProgram;

namespace Lanmerio.Android.InfoPages
{
    internal class InfoPageIntermediateFragment : BaseToolbarFragment<InfoPageIntermediateViewModel>
    {
        protected override int LayoutId => Resource.Layout.titled_recycler_fragment;

        protected override bool HasNavigationButton() => true;

        /// <summary>
        /// The factory passed to the base reads this fragment's navigation parameter through
        /// RequireNavParam and hands it to newViewModel, so the view model is built from the
        /// arguments the fragment was opened with.
        /// </summary>
        public InfoPageIntermediateFragment(Func<InfoPageIntermediateViewModel.Parameter, InfoPageIntermediateViewModel> newViewModel)
            : base(thisFragment => newViewModel(thisFragment.RequireNavParam<InfoPageIntermediateViewModel.Parameter>()))
        {
        }

        public override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The owner here is the fragment itself, not ViewLifecycleOwner, so the navigation
            // subscription outlives any single view instance.
            ViewModel.NavigateNextCommand.SafeSubscribe(NavigateNext, this);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var loadingView = view.FindViewById(Resource.Id.loadingView);
            var contentView = view.FindViewById(Resource.Id.contentView);
            var errorView = view.FindViewById(Resource.Id.errorView);
            var errorMessage = errorView.FindViewById<TextView>(Resource.Id.titleTextView);
            var errorHint = errorView.FindViewById<TextView>(Resource.Id.hintTextView);
            var retryButton = errorView.FindViewById<Button>(Resource.Id.retryButton);
            var loyaltyCard = errorView.RequireView<Button>(Resource.Id.loyaltyApplicationButton);

            // The switch is seeded with the current ViewModel.State, so the correct panel is
            // visible before the state binding below first runs.
            var visibilitySwitch = new VisibilitySwitch<InfoPageIntermediateViewModel.VisualState>(ViewModel.State)
            {
                { InfoPageIntermediateViewModel.VisualState.Loading, loadingView },
                { InfoPageIntermediateViewModel.VisualState.Content, contentView },
                { InfoPageIntermediateViewModel.VisualState.Error, errorView }
            };

            ToolbarTitle = ViewModel.ScreenTitle;
            retryButton.Text = ViewModel.ErrorButtonText;
            var recyclerView = view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.recyclerView);
            // Each InfoPageIntermediateModel in ViewModel.InfoTypeModels is rendered with the
            // info_type_cell layout and filled in by OnBindItem.
            var adapter = new ObservableRecyclerAdapter<InfoPageIntermediateModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.info_type_cell,
                DataSource = ViewModel.InfoTypeModels,
                BindViewHolderDelegate = OnBindItem
            };
            recyclerView.SetAdapter(adapter);
            
            var binding = new EBinding();
            // Each `==` lambda keeps the view property on the left in step with the view model
            // property on the right.
            binding.Add(() => errorMessage.Text == ViewModel.ErrorTitle);
            binding.Add(() => errorHint.Text == ViewModel.ErrorMessage);
            binding.Add(() => visibilitySwitch.SwitchState(ViewModel.State));
            binding.Add(retryButton, nameof(retryButton.Click), ViewModel.RetryClick);
            binding.Add(loyaltyCard, nameof(loyaltyCard.Click),() => Show<LoyaltyCardPdf417PortraitFragment>());
            // All of these bindings are released when the view is destroyed, so a recreated view
            // does not keep handlers attached to old views.
            binding.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        private void OnBindItem(CachingViewHolder holder, InfoPageIntermediateModel model, int position, CompositeDisposable disposable)
        {
            var titleTextView = holder.FindCachedView<TextView>(Resource.Id.title_text_view);
            var iconImageView = holder.FindCachedView<ImageView>(Resource.Id.icon_image_view);
            var separatorView = holder.FindCachedView<View>(Resource.Id.separator_view);


            titleTextView.Text = model.Title;
            iconImageView.FromUrl(model.IconUrl);
            // The click binding goes into the disposable that the adapter passes for this cell,
            // not into the fragment-wide binding.
            new EBinding()
                .Add(holder.ItemView, nameof(holder.ItemView.Click),
                    () => ViewModel.NavigateNextClick(model.Slug))
                .AddTo(disposable);

            // Hides the separator only on the last row. With 4 items, position 3 equals Count - 1
            // and is Gone, while positions 0 to 2 keep it Visible.
            separatorView.Visibility = ViewModel.InfoTypeModels.Count - 1 == position
                ? ViewStates.Gone
                : ViewStates.Visible;
        }

        private void NavigateNext(InfoPageViewModel.Parameter parameter)
        {
            // This fragment is hidden rather than replaced, so its view and state stay alive.
            // AddToBackStack(null) lets Back pop the transaction, which removes InfoPageFragment
            // and shows this list again.
            ParentFragmentManager.BeginTransaction()
                                 .Hide(this)
                                 .Add<InfoPageFragment>(this, parameter.ToNavBundle(), 123)
                                 .AddToBackStack(null)
                                 .Commit();
        }
    }
}
