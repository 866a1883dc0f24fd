/*
 * Shows a list of question and answer entries from a view model and switches between managing,
 * error and bottom panels according to the view model's state. OnViewCreated looks up the views,
 * binds the error texts, the retry and call-center buttons and the panel switch, then attaches a
 * recycler adapter whose per-row callback is OnBindEntry. Tapping a row flips the entry's
 * isExpanded flag through GetAction, and the row's binding maps that flag to the answer's
 * visibility. AddLastSeparator gives the last row extra space instead of a separator.
 */
using System.Reactive.Disposables;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.InfoPages.Models;
using EBind;
using static Lanmerio.Android.Extensions.RequireViewExtensions;
using Fragment = AndroidX.Fragment.App.Fragment;
using RecyclerViewAdapter = AndroidX.RecyclerView.Widget.RecyclerView;
using System;
using VisibilitySwitch;

namespace Lanmerio.Android.InfoPages
{
    [global::Android.Runtime.Register("lanmerio.Android.InfoPages.FAQFragment")]
    internal class FAQFragment : BaseToolbarFragment<FAQViewModel>
    {
        RecyclerView _faqList;
        RecyclerViewAdapter.Adapter _faqListAdapter;

        protected override int LayoutId => Resource.Layout.layout_faq;

        protected override bool HasNavigationButton() => true;

        /// <summary>
        /// The view model is built from the fragment's required navigation parameter, so this
        /// fragment must be opened with a FAQViewModel.Parameter.
        /// </summary>
        public FAQFragment(Func<FAQViewModel.Parameter, FAQViewModel> newViewModel) : base(fragment => newViewModel(fragment.RequireNavParam<FAQViewModel.Parameter>())) { }

        public override void OnViewCreated(global::Android.Views.View view, global::Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var managingView = view.RequireView<global::Android.Views.View>(Resource.Id.managing_view);
            var bottomView = view.RequireView<global::Android.Views.View>(Resource.Id.bottom_view);
            var errorView = view.RequireView<global::Android.Views.View>(Resource.Id.error_state);

            var errorMessage = errorView.FindViewById<global::Android.Widget.TextView>(Resource.Id.error_message);
            var errorHint = errorView.FindViewById<global::Android.Widget.TextView>(Resource.Id.error_hint);
            var retryButton = errorView.RequireView<global::Android.Widget.Button>(Resource.Id.error_button);
            var callCenterButton = errorView.RequireView<global::Android.Widget.Button>(Resource.Id.error_button_callcenter);

            // Each visual state maps to exactly one panel; the binding below calls SwitchState
            // whenever ViewModel.State changes.
            var visibilitySwitch = new VisibilitySwitch<FAQViewModel.VisualState>(ViewModel.State)
                {
                    { FAQViewModel.VisualState.Managing, managingView },
                    { FAQViewModel.VisualState.Error, errorView },
                    { FAQViewModel.VisualState.Bottom, bottomView }
                };

            // Assigned once rather than bound, so later changes to ErrorButtonText are not
            // reflected.
            retryButton.Text = ViewModel.ErrorButtonText;


            // Tied to ViewLifecycleOwner, so these bindings are released with the fragment's view,
            // not the fragment itself, and are recreated on each OnViewCreated.
            new EBinding
                {
                    {() => errorMessage.Text == ViewModel.ErrorTitle},
                    {() => errorHint.Text == ViewModel.ErrorMessage},
                    {() => visibilitySwitch.SwitchState(ViewModel.State)},
                    {retryButton, nameof(retryButton.Click), ViewModel.RetryClick},
                    {callCenterButton, nameof(callCenterButton.Click), () => Show<LoyaltyCardPdf417PortraitFragment>()}
                }
                .AutoDisposeOnDestroy(ViewLifecycleOwner);

            ToolbarTitle = ViewModel.ScreenTitle;

            _faqList = view.FindViewById<RecyclerView>(Resource.Id.faq_list);

            // Rows come from ViewModel.FAQEntries and each one is filled in by OnBindEntry,
            // reusing cached child views per holder.
            _faqListAdapter = new ObservableRecyclerAdapter<FAQEntry, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.layout_faq_item,
                DataSource = ViewModel.FAQEntries,
                BindViewHolderDelegate = OnBindEntry
            };

            _faqList.SetAdapter(_faqListAdapter);
        }

        private void OnBindEntry(CachingViewHolder holder, FAQEntry entry, int position, CompositeDisposable disposable)
        {
            var answerLabel = holder.FindCachedView<global::Android.Widget.TextView>(Resource.Id.faqAnswerText);
            answerLabel.SetText(entry.Answer, global::Android.Widget.TextView.BufferType.Normal);

            var questionLabel = holder.FindCachedView<global::Android.Widget.TextView>(Resource.Id.faqQuestionText);
            questionLabel.SetText(entry.Question, global::Android.Widget.TextView.BufferType.Normal);

            // The bindings are added to the disposable the adapter passes for this bind, so their
            // lifetime follows that row binding rather than the fragment.
            new EBinding
                {
                    {() => answerLabel.Visibility == entry.isExpanded.BoolToVisible()},
                    {holder.ItemView, nameof(holder.ItemView.Click), () => GetAction(entry, position)}
                }
                .AddTo(disposable);

            AddLastSeparator(holder, position);
        }

        void GetAction(FAQEntry entry, int position)
        {
            // Toggling the flag is all a tap does; the visibility binding in OnBindEntry reacts to
            // the new value.
            entry.isExpanded = !entry.isExpanded;

            if (entry.isExpanded)
            {
                // Scrolling to the row after the tapped one pulls the newly shown answer into
                // view; collapsing does not scroll.
                _faqList.SmoothScrollToPosition(position + 1);
            }
        }

        void AddLastSeparator(CachingViewHolder holder, int position)
        {
            var separator = holder.FindCachedView<global::Android.Views.View>(Resource.Id.faq_item_separator);
            var empty_space = holder.FindCachedView<global::Android.Views.View>(Resource.Id.empty_space);

            // With 5 entries, rows 0 to 3 show the separator and row 4 shows the empty space; if
            // FAQEntries is null the comparison with null makes every row show the separator.
            separator.Visibility = (position != ViewModel.FAQEntries?.Count - 1).BoolToVisible();
            empty_space.Visibility = (position == ViewModel.FAQEntries?.Count - 1).BoolToVisible();
        }
    }
}
