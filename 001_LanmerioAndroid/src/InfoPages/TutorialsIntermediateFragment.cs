/*
 * Shows the view model's tutorials as a list with loading and error screens, a retry button and a
 * button that opens the loyalty card. OnViewCreated finds the views, attaches the list adapter and
 * sets up bindings and subscriptions. Each list cell routes its click to the view model. The view
 * model answers through NavigateNextCommand, whose parameters NavigateToTutorial turns into a
 * fragment transaction. Every binding and subscription made in OnViewCreated is disposed at the
 * view lifecycle's OnDestroy.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.InfoPages.Models;
using EBind;
using VisibilitySwitch;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Lanmerio.Android.InfoPages {
    internal class TutorialsIntermediateFragment : BaseToolbarFragment<TutorialsIntermediateViewModel> {
        public TutorialsIntermediateFragment(Func<Fragment, TutorialsIntermediateViewModel> newViewModel) : base(newViewModel) {
        }

        protected override int LayoutId => Resource.Layout.fragment_tutorials;

        protected override bool HasNavigationButton() => true;

        public override void OnViewCreated(View view, Bundle savedInstanceState) {
            base.OnViewCreated(view, savedInstanceState);

            View errorState = view.FindViewById(Resource.Id.errorState);
            View errorStub = view.FindViewById(Resource.Id.errorStub);
            TextView errorMessage = errorStub.FindViewById<TextView>(Resource.Id.lblErrorScreenTitle);
            TextView errorHint = errorStub.FindViewById<TextView>(Resource.Id.lblErrorScreenText);
            Button errorButton = errorStub.FindViewById<Button>(Resource.Id.btnErrorScreen);
            Button showLoyaltyCard = errorStub.RequireView<Button>(Resource.Id.btnShowCard);
            TextView title = view.FindViewById<TextView>(Resource.Id.lblTitle);
            RecyclerView recycler = View.FindViewById<RecyclerView>(Resource.Id.inRecyclerView);

            // The adapter reads ViewModel.TutorialModels directly and calls OnBindItem for every
            // cell it binds.
            ObservableRecyclerAdapter<Tutorial, CachingViewHolder> adapter = new ObservableRecyclerAdapter<Tutorial, CachingViewHolder>() {
                CellLayoutId = Resource.Layout.tutorial_cell,
                DataSource = ViewModel.TutorialModels,
                BindViewHolderDelegate = OnBindItem
            };
            recycler.SetAdapter(adapter);

            // Title and button text are assigned once here rather than bound, so later changes to
            // these view-model values are not shown.
            title.Text = ViewModel.ScreenTitle;
            errorButton.Text = ViewModel.ErrorButtonText;

            // Main registers no view, while Loading maps to the errorState view and Error maps to
            // the errorStub view.
            VisibilitySwitch<TutorialsIntermediateViewModel.VisualState> visibilitySwitch = new VisibilitySwitch<TutorialsIntermediateViewModel.VisualState>(TutorialsIntermediateViewModel.VisualState.Main) {
                {TutorialsIntermediateViewModel.VisualState.Main},
                {TutorialsIntermediateViewModel.VisualState.Loading, errorState},
                {TutorialsIntermediateViewModel.VisualState.Error, errorStub},
            };

            // Each entry either follows a view-model value or wires a Click event to a handler.
            // AutoDispose ties the whole set to the view lifecycle, so bindings end with the view
            // and not with the fragment.
            EBinding eBinding = new EBinding {
                {() => errorMessage.Text == ViewModel.ErrorTitle},
                {() => errorHint.Text == ViewModel.ErrorMessage},
                {() => visibilitySwitch.SwitchState(ViewModel.State)},
                {errorButton, nameof(errorButton.Click), ViewModel.OnRetryClick},
                {showLoyaltyCard, nameof(showLoyaltyCard.Click), Show<LoyaltyCardPdf417PortraitFragment>}
            }.AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);

            // NavigateToTutorial runs a fragment transaction, so each emitted parameter is first
            // moved to the main-thread scheduler.
            ViewModel.NavigateNextCommand
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(NavigateToTutorial)
                .AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);
        }

        /// <summary>
        /// The click binding goes into the disposable the adapter passes for this bind, not into
        /// the view-lifetime bindings.
        /// </summary>
        private void OnBindItem(CachingViewHolder holder, Tutorial model, int position, CompositeDisposable disposable) {
            TextView nameText = holder.FindCachedView<TextView>(Resource.Id.lblTitle);
            View divider = holder.FindCachedView<View>(Resource.Id.vDivider);
            nameText.Text = model.Title;

            new EBinding {
                {holder.ItemView, nameof(holder.ItemView.Click), () => ViewModel.NavigateNextClick(model)}
            }.AddTo(disposable);

            // Hides the divider only under the last cell: with 3 tutorials, position 2 is Gone. If
            // TutorialModels is null, the comparison with a null Count is false, so the divider
            // stays Visible.
            divider.Visibility = position == ViewModel.TutorialModels?.Count - 1 ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// Hides this fragment instead of removing it, then adds the tutorial screen with the
        /// parameter's bundle. The back-stack entry lets Back undo the transaction and show this
        /// list again.
        /// </summary>
        private void NavigateToTutorial(TutorialViewModel.Parameter parameter) {
            ParentFragmentManager
                .BeginTransaction()
                .Hide(this)
                .Add<TutorialFragment>(this, parameter.ToNavBundle(), 123)
                .AddToBackStack(null)
                .Commit();
        }
    }
}
