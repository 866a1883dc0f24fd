/*
 * Hosts a feedback form that is built at runtime from the view model's list of field items, and
 * switches the screen between form, loading, error and success views. OnViewCreated looks up the
 * views, then ties them to the view model with EBind bindings and command subscriptions, all
 * scoped to the view's lifecycle owner. Whenever the field collection changes, ReloadFields makes
 * sure a header item exists, then rebuilds the list adapter from the displayed fields in Position
 * order. Navigation commands from the view model come back here and are routed to the tab bar, the
 * back stack, the login screen or dialogs.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Text;
using AndroidX.Fragment.App;
using Lanmerio.Android.Authorization;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common;
using Lanmerio.Android.Controls.ListSelector;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.Controls.ListPicker;
using Lanmerio.Common.DynamicFeedback;
using Google.Android.Material.BottomNavigation;
using EBind;
using Google.Android.Material.Button;
using System.Linq;
using static Lanmerio.Common.DynamicFeedback.DynamicFeedbackViewModel;

namespace Lanmerio.Android.DynamicFeedback
{
    internal class DynamicFeedbackFragment : BaseFragment<DynamicFeedbackViewModel>
    {
        /// <summary>
        /// Used only to create the list picker dialog; info pages use the activity's own factory
        /// instead.
        /// </summary>
        readonly FragmentFactory _fragmentFactory;
        /// <summary>
        /// Set in OnViewCreated before the collection subscription is made, so ReloadFields always
        /// finds it assigned.
        /// </summary>
        global::Android.Widget.ListView _fieldsListView;
        DynamicFeedbackListViewAdapter _fieldsListAdapter;

        protected override int LayoutId => Resource.Layout.fragment_dynamic_feedback;

        /// <summary>
        /// The base class is given a function that builds the view model from the Parameter in this
        /// fragment's navigation arguments, so callers must set those arguments (as
        /// FeedbackActivity does with ToNavBundle).
        /// </summary>
        public DynamicFeedbackFragment(Func<DynamicFeedbackViewModel.Parameter, DynamicFeedbackViewModel> newViewModel, FragmentFactory fragmentFactory)
            : base(fragment => newViewModel(fragment.RequireNavParam<DynamicFeedbackViewModel.Parameter>()))
        {
            this._fragmentFactory = fragmentFactory;
        }

        protected override bool NeedToAdjustScreenToKeyboardMoves => true;

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            _fieldsListView = view.FindViewById<global::Android.Widget.ListView>(Resource.Id.feedback_field_list_view);
            var headerViewGroup = view.FindViewById<global::Android.Widget.LinearLayout>(Resource.Id.feedback_header);
            var successView = view.FindViewById<ConstraintLayout>(Resource.Id.success_frame_layout);
            var loadingView = view.FindViewById<global::Android.Widget.FrameLayout>(Resource.Id.progress_frame_layout);
            var errorView = view.FindViewById<ConstraintLayout>(Resource.Id.error_layout);
            var errorText = errorView.FindViewById<global::Android.Widget.TextView>(Resource.Id.layout_error_text);
            var retryButton = view.FindViewById<global::Android.Widget.Button>(Resource.Id.layout_retry_button);
            var showQrButton = errorView.FindViewById<global::Android.Widget.Button>(Resource.Id.feedback_button);
            var title = headerViewGroup.FindViewById<global::Android.Widget.TextView>(Resource.Id.textView2);
            var backBtn = headerViewGroup.FindViewById<AndroidX.AppCompat.Widget.AppCompatImageButton>(Resource.Id.backButton);

            title.Text = ViewModel.Title;
            errorText.Text = ViewModel.ErrorText;
            // The subscription is scoped to the view lifecycle owner, so it does not outlive the
            // view whose list it refills.
            ViewModel.FieldViewModels.SafeSubscribeToCollectionChanged(_ => ReloadFields(), ViewLifecycleOwner);

            // Starts in Normal, where the header group is the view tied to that state; each
            // VisualState has exactly one view.
            var visibilitySwitch = new VisibilitySwitch.VisibilitySwitch<VisualState>(VisualState.Normal);
            visibilitySwitch.Add(VisualState.Normal, headerViewGroup);
            visibilitySwitch.Add(VisualState.Loading, loadingView);
            visibilitySwitch.Add(VisualState.Error, errorView);
            visibilitySwitch.Add(VisualState.Success, successView);

            var eb = new EBinding();

            eb.Add(backBtn, nameof(TextView.Click), GoBack);
            eb.Add(retryButton, nameof(TextView.Click), ViewModel.OnRetryClicked);
            eb.Add(showQrButton, nameof(TextView.Click),
                () => Show<LoyaltyCardPdf417PortraitFragment>());
            // These expression bindings are evaluated again when the view-model values they read
            // change, so the QR button and the visible state follow IsAuthorized and State.
            eb.Add(() => showQrButton.SetVisibility(ViewModel.IsAuthorized));
            eb.Add(() => visibilitySwitch.SwitchState(ViewModel.State));
            // Runs on every State change, but FillSuccessView returns at once unless the new state
            // is Success.
            eb.Add(() => FillSuccessView(successView, ViewModel.State));

            eb.AutoDisposeOnDestroy(ViewLifecycleOwner);

            ViewModel.ContinueShoppingCommand.SafeSubscribe(_ => GoToHome(), ViewLifecycleOwner);
            ViewModel.GoToProfileCommand.SafeSubscribe(_ => GoToProfile(), ViewLifecycleOwner);
            ViewModel.GoBackToPriceCheckerCommand.SafeSubscribe(_ => GoBack(), ViewLifecycleOwner);
            // Triggered by GoBack in the chatbot case; it pops only this fragment and keeps the
            // activity open.
            ViewModel.GoBackToChatCommand.SafeSubscribe(_ => ParentFragmentManager.PopBackStack(), ViewLifecycleOwner);
            ViewModel.OpenListPickerCommand.SafeSubscribe(OpenListSelector, ViewLifecycleOwner);
            ViewModel.OpenInfoPageCommand.SafeSubscribe(OpenInfoPage, ViewLifecycleOwner);
            ViewModel.OpenAuthCommand.SafeSubscribe(_ => GoToAuth(), ViewLifecycleOwner);
        }

        /// <summary>
        /// The checks run in a fixed order, so a chatbot case wins over a price checker case, which
        /// wins over the topic-and-category case; any other case finishes the activity.
        /// </summary>
        void GoBack()
        {
            if (ViewModel.ForCaseChatbot)
            {
                ViewModel.GoBackToChatCommand.Trigger();
            }
            else if (ViewModel.ForCasePriceChecker)
            {
                Activity!.Finish();
            }
            else if (ViewModel.WithTopicAndCategory)
            {
                ParentFragmentManager.PopBackStack();
            }
            else
            {
                Activity!.Finish();
            }
        }

        void FillSuccessView(View successView, DynamicFeedbackViewModel.VisualState state)
        {
            // Guard so the success views are only filled when Success is actually being shown.
            if (state != VisualState.Success)
            {
                return;
            }

            var successText = successView.FindViewById<global::Android.Widget.TextView>(Resource.Id.text_success);
            var successDescription = successView.FindViewById<global::Android.Widget.TextView>(Resource.Id.text_message);
            var successButton = successView.FindViewById<global::Android.Widget.Button>(Resource.Id.button_dialog_success);
            var profileButton = successView.FindViewById<global::Android.Widget.Button>(Resource.Id.view_done_button_profile);

            successText.Text = ViewModel.SuccessFeedbackTitle;
            // The description is treated as HTML, so tags in it are rendered, not shown as text.
            successDescription.TextFormatted = HtmlCompat.FromHtml(ViewModel.SuccessFeedbackDescription, 0);
            var eb = new EBinding();
            // Success-button bindings are created each time this method runs with Success and live
            // until the view is destroyed.
            eb.Add(successButton, nameof(MaterialButton.Click), ViewModel.ContinueSuccessCommand.Trigger);
            eb.AutoDisposeOnDestroy(ViewLifecycleOwner);
            // With a topic and category the success screen offers two actions, continue and
            // profile; otherwise it shows a single button with the ExcellentText label.
            if (ViewModel.WithTopicAndCategory)
            {
                successButton.Text = ViewModel.ContinueText;
                profileButton.Text = ViewModel.GoToProfileText;
                
                var profileButtonBindings = new EBinding();
                // Ties the profile button's visibility to ProfileButtonVisibility through EBind's
                // == binding form.
                profileButtonBindings.Add(() => profileButton.Visibility == ViewModel.ProfileButtonVisibility.ToInvisibleVisibility());
                profileButtonBindings.Add(profileButton, nameof(AndroidX.AppCompat.Widget.AppCompatButton.Click), () => ViewModel.GoToProfile());
                profileButtonBindings.AutoDisposeOnDestroy(ViewLifecycleOwner);
            }
            else
            {
                successButton.Text = ViewModel.ExcellentText;
            }
        }

        /// <summary>
        /// Selects the profile tab first and then the home tab. If the activity has no tab bar,
        /// GoToProfile and this method both return without changing anything.
        /// </summary>
        void GoToHome()
        {
            GoToProfile();

            var bottomNavigationView = Activity!.FindViewById<BottomNavigationView>(Resource.Id.tabbar_view);
            if (bottomNavigationView == null)
                return;
            bottomNavigationView.SelectedItemId = Resource.Id.home_tabbar_item;
        }

        void GoToProfile()
        {
            var bottomNavigationView = Activity!.FindViewById<BottomNavigationView>(Resource.Id.tabbar_view);
            if (bottomNavigationView == null)
                return;
            bottomNavigationView.SelectedItemId = Resource.Id.profile_tabbar_item;
        }

        /// <summary>
        /// The intent is built while the fragment still has its context; FinishAffinity then closes
        /// this activity and the ones below it in the task that share its affinity, before the
        /// login activity starts.
        /// </summary>
        void GoToAuth()
        {
            var intent = new global::Android.Content.Intent(Context, typeof(LoginActivity));
            Activity!.FinishAffinity();
            StartActivity(intent);
        }

        void ReloadFields()
        {
            // Guarantees exactly one header at the top: one is inserted only when no Header item
            // exists, so repeated reloads do not add more.
            if (ViewModel.FieldViewModels.Where(item => item.FieldType == FieldType.Header).ToList().Count == 0)
            {
                // Position -1 and Display true make the header pass the Display filter and sort
                // before the fields; for example, fields at positions 0, 1 and 2 give the order
                // header, 0, 1, 2.
                var field = new FieldItemViewModel(FieldType.Header, new Lanmerio.Common.DynamicFeedback.Responses.FeedbackFieldDto() { Binding = false, Display = true, Position = -1  }) ;
                ViewModel.FieldViewModels.Insert(0, field);
            }
            // The adapter gets a filtered, sorted copy, so hidden fields (Display false) get no
            // row, and the copy does not follow later changes to the collection until the next
            // reload.
            _fieldsListAdapter = new DynamicFeedbackListViewAdapter(Context,
                ViewModel,
                ViewModel.FieldViewModels.Where(x => x.Display).OrderBy(
                    model => model.Position).ToList(),
                ViewLifecycleOwner
            );
            _fieldsListView.Adapter = _fieldsListAdapter;
            _fieldsListAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Item1 is the field that asked for the picker and Item2 holds the picker's arguments; the
        /// result callback captures Item1, so the chosen item is written back to that same field.
        /// </summary>
        void OpenListSelector((FieldItemViewModel, ListPickerViewModel.Parameter) tupleForSelection)
        {
            var fragment = _fragmentFactory.Instantiate<ListPickerFragment>();
            fragment.Arguments = tupleForSelection.Item2.ToNavBundle();
            fragment.ResultAction = result => ViewModel.OnListItemInFieldItemSelected(tupleForSelection.Item1, result.SelectedItem);
            fragment.Show(ParentFragmentManager, tag: null);
        }

        void OpenInfoPage(Lanmerio.Common.InfoPages.InfoPageViewModel.Parameter parameter)
        {
            // Uses the activity's fragment manager and its FragmentFactory, not the injected
            // factory or ParentFragmentManager used by the list picker.
            var fragmentManager = RequireActivity().SupportFragmentManager;
            var fragment = fragmentManager.FragmentFactory.Instantiate<BottomSheetInfoPageFragmentContainer>();
            fragment.Arguments = parameter.ToNavBundle();
            fragment.Show(fragmentManager, tag: null);
        }
    }
}
