/*
 * Shows a bottom-sheet popup asking whether the person has arrived, and hands the answer to the
 * caller through the task returned by Execute. The view model supplies the texts and the default
 * car. Cancel and No complete the task here; Yes is handed to the view model's Reply, and answers
 * that the view model emits on OnAnswerCommand reach OnAnswer. The car cell and the add cell open
 * further popups whose results feed back into the view model, which redraws the car section
 * through the binding.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Lifecycle;
using AsyncAwaitBestPractices;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.Ecom.Drive;
using Lanmerio.Common.Helpers;
using DryIoc;
using EBind;
using Google.Android.Material.Button;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using AndroidX.Fragment.App;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Lanmerio.Common.Drive;
using Google.Android.Material.TextField;
using MainThread = Lanmerio.Common.Helpers.MainThread;
using AndroidX.AppCompat.App;

namespace Lanmerio.Android.Drive
{
    internal class AskIsPersonArrivedFragment : BaseBottomSheetDialogFragment<AskIsPersonArrivedViewModel>
    {
        /// <summary>
        /// Completes at most once. OnAnswer and OnDestroy both use TrySetResult, so whichever runs
        /// first decides the result and later calls do nothing.
        /// </summary>
        private readonly TaskCompletionSource<AgreeState> _tcs = new TaskCompletionSource<AgreeState>();

        private UserCarCell _defaultCarCell;
        private AddNewCarCell _addNewCarCell;
        private MaterialButton _yesButton;

        /// <summary>
        /// The view model is built from the nav parameter read from this fragment's arguments, so
        /// the arguments must be set before the view model is first created.
        /// </summary>
        public AskIsPersonArrivedFragment(Func<AskIsPersonArrivedViewModel.Parameter, AskIsPersonArrivedViewModel> newViewModel) 
            : base(fragment => newViewModel(fragment.RequireNavParam<AskIsPersonArrivedViewModel.Parameter>()))
        {
        }

        protected override int LayoutId => Resource.Layout.fragment_ask_is_person_arrived;

        public override int Theme => Resource.Style.DefaultPopupTheme;

        public override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // View model answers are observed on the main thread because OnAnswer dismisses the
            // dialog. The subscription lives until OnDestroy, so answers arriving while the view
            // is torn down are still handled.
            ViewModel
                .OnAnswerCommand
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(OnAnswer)
                .AutoDispose(this, Lifecycle.Event.OnDestroy);
        }

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            var titleTextView = view.FindViewById<TextView>(Resource.Id.title_text_view);
            var closePopupButton = view.FindViewById<ImageView>(Resource.Id.close_popup_button);
            var messageTextView = view.FindViewById<TextView>(Resource.Id.message_text_view);
            _yesButton = view.FindViewById<MaterialButton>(Resource.Id.yes_button);
            var noButton = view.FindViewById<AppCompatButton>(Resource.Id.no_button);
            var defaultCarSectionTextView = view.FindViewById<TextView>(Resource.Id.default_car_layout);
            _defaultCarCell = view.FindViewById<UserCarCell>(Resource.Id.default_car_cell);
            _addNewCarCell = view.FindViewById<AddNewCarCell>(Resource.Id.add_new_car_cell);
            
            defaultCarSectionTextView.Text = ViewModel.DefaultCarSectionTitle;
            _yesButton.Text = ViewModel.YesButtonText;
            noButton.Text = ViewModel.NoButtonText;
            messageTextView.Text = ViewModel.Message;
            titleTextView.Text = ViewModel.Title;

            SpannableStringBuilder spannableString = new SpannableStringBuilder(ViewModel.Message);
            spannableString.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, ViewModel.Message.Length,
                SpanTypes.ExclusiveExclusive);
            
            titleTextView.TextFormatted = spannableString;
            
            
            // ShowDefaultCarSection is re-run whenever ViewModel.DefaultCar changes. That is how a
            // car picked or added in the other popups shows up here.
            new EBinding()
                .Add(() => titleTextView.Text == ViewModel!.Title)
                .Add(() => ShowDefaultCarSection(ViewModel.DefaultCar))

                .Add(_defaultCarCell, nameof(_defaultCarCell.Click), () => OpenSelectCarScreen().SafeFireAndForget())
                .Add(_addNewCarCell, nameof(_addNewCarCell.Click), () => OpenAddCarPopup().SafeFireAndForget())

                .Add(closePopupButton, nameof(closePopupButton.Click), () => OnAnswer(AgreeState.Cancel))
                .Add(_yesButton, nameof(_yesButton.Click), () => ViewModel.Reply(AgreeState.Yes).SafeFireAndForget())
                .Add(noButton, nameof(noButton.Click), () => OnAnswer(AgreeState.No))

                .AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);
        }

        /// <summary>
        /// Returns without doing anything if there is no AppCompatActivity or the fragment cannot
        /// be created.
        /// </summary>
        private async Task OpenSelectCarScreen()
        {
            if (!(Platform.CurrentActivity is AppCompatActivity currentActivity))
                return;

            var selectCarScreenFragment = currentActivity.SupportFragmentManager.FragmentFactory.Instantiate<SelectCarFragment>();

            if (selectCarScreenFragment == null)
                return;
            
            selectCarScreenFragment.Show(currentActivity.SupportFragmentManager, null);

            var selectedCarWhenItIsDone = await selectCarScreenFragment.Execute();

            // A null result means no car was chosen, so the current default car is kept.
            if (selectedCarWhenItIsDone == null)
                return;

            // Assigning DefaultCar triggers the binding that redraws the car section.
            ViewModel.DefaultCar = selectedCarWhenItIsDone;
        }

        public Task<AgreeState> Execute() => _tcs.Task;

        /// <summary>
        /// Completes the task with Cancel if the popup is destroyed without an answer, so an
        /// awaiting caller never hangs. If a result is already set, this does nothing.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            _tcs.TrySetResult(AgreeState.Cancel);
        }

        /// <summary>
        /// The result is set before Dismiss. The Cancel that OnDestroy later tries to set is then
        /// ignored.
        /// </summary>
        void OnAnswer(AgreeState result)
        {
            _tcs.TrySetResult(result);
            Dismiss();
        }

        /// <summary>
        /// For example, with a null car the car cell is hidden, Yes is disabled and the add cell is
        /// shown. With a car, this is reversed and the cell is filled in.
        /// </summary>
        void ShowDefaultCarSection(Car? car)
        {
            var hasSavedCar = car != null;
            _defaultCarCell.Visibility = hasSavedCar.BoolToVisible();
            _yesButton.Enabled = hasSavedCar;
            _addNewCarCell.Visibility = (!hasSavedCar).BoolToVisible();

            if (!hasSavedCar)
                return;
            
            _defaultCarCell.CarNumber = car!.CarNumber;
            _defaultCarCell.CarDescription = GetCarDescription(car.CarColor, car.CarMark);
            // Called after both properties are set, so the cell refreshes once with the new
            // values.
            _defaultCarCell.ForceChangeData();
        }

        /// <summary>
        /// For example, color "Red" and mark "Focus" give "Red Focus". An empty color leaves a
        /// leading space.
        /// </summary>
        private string GetCarDescription(string color, string mark) => $"{color} {mark}";

        private async Task OpenAddCarPopup()
        {
            if (Platform.CurrentActivity is AppCompatActivity currentActivity)
            {
                // The fragment is built by the factory resolved from the container. Its arguments
                // are then set to a nav bundle of a Parameter made from null, which its
                // constructor requires through RequireNavParam.
                var fragment = DI
                    .ResolverBecauseConstructorInjectionIsNotPossible
                    .Resolve<FragmentFactory>()
                    .Instantiate<AddCarPopupFragment>();

                fragment.Arguments = new CarFormViewModel.Parameter(null).ToNavBundle();
                fragment.Show(currentActivity.SupportFragmentManager, string.Empty);
                // Yields null if the popup is dismissed without saving. The result is passed to
                // UpdateCars either way.
                var addedCar = await fragment.WaitAddingCar();

                await ViewModel.UpdateCars(addedCar);
            }
        }
    }
}
