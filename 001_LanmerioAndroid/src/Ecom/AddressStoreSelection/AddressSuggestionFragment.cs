/*
 * A bottom-sheet dialog where the user types an address and can pick from a suggestion list. The
 * typed text is sent to an AddressSuggestionViewModel, which supplies the suggestions, validation
 * error, loading state and whether saving is allowed. When the view model's CloseCommand emits,
 * the result goes back to the target fragment through ReturnResult and the dialog is dismissed;
 * this is how AddressFragment receives the address. Every binding and subscription made in
 * OnViewCreated is disposed with the view lifecycle.
 */
using System;
using System.Reactive.Linq;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels;
using Lanmerio.Common.Extensions;
using Google.Android.Material.TextField;
using EBind;
using Lanmerio.Common.Helpers;
using Lanmerio.Android.Common.UiExtensions;
using Converter = Lanmerio.Android.Base.Converter;
using Android.Views;
using Android.OS;
using Android.Widget;
using System.Reactive.Disposables;

namespace Lanmerio.Android.Ecom.AddressStoreSelection
{
    internal class AddressSuggestionFragment : BaseBottomSheetDialogFragment<AddressSuggestionViewModel>
    {
        /// <summary>
        /// The view model is built from the AddressSuggestionViewModel.Parameter in the fragment's
        /// navigation arguments.
        /// </summary>
        public AddressSuggestionFragment(Func<AddressSuggestionViewModel.Parameter, AddressSuggestionViewModel> newViewModel) : base(thisFragment =>
          newViewModel(thisFragment.RequireNavParam<AddressSuggestionViewModel.Parameter>()))
        {
        }

        public override int Theme => Resource.Style.LanmerioBottomSheetDialogTheme;
        protected override int LayoutId => Resource.Layout.FragmentAdressSuggestion;

        public override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The command may emit off the UI thread, so it is moved to the main thread before
            // touching the dialog. The result is returned before Dismiss so the target receives it
            // while this fragment is still attached.
            ViewModel.CloseCommand
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(result =>
                {
                    this.ReturnResult(result);
                    Dismiss();
                })
                .AutoDisposeOnDestroy(this);
        }

        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            // Gives the sheet at least 90% of the screen height, for example 1800 px on a 2000 px
            // screen.
            view.SetMinimumHeight((int)(Resources.DisplayMetrics.HeightPixels * 0.9));
            return view;
        }

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // AdjustResize shrinks the window when the keyboard opens, so the suggestion list
            // stays above it.
            Dialog.Window.SetSoftInputMode(SoftInput.AdjustResize);
            var addressInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.address_input_layout);
            var addressInput = addressInputLayout.FindViewById<TextInputEditText>(Resource.Id.address_input);
            var suggestionsList = view.FindViewById<RecyclerView>(Resource.Id.address_suggestions_list);
            var saveButton = view.FindViewById<TextView>(Resource.Id.save_button);
            var progress = view.FindViewById<View>(Resource.Id.progress);
            this.Dialog.Window.HideKeyboardOnTouchOutside(addressInput, ViewLifecycleOwner, suggestionsList);
            addressInput.Text = ViewModel.Address;
            // Places the cursor after the prefilled address.
            addressInput.SetSelection(addressInput.Text.Length);
            // Keyboard focus is forced 500 ms after the view is created, not immediately.
            View.PostDelayed(() => addressInput.ForceFocusKeyboard(), 500);

            var addressSuggestionListAdapter = new ObservableRecyclerAdapter<string, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.cell_bottom_sheet_address_suggestion,
                BindViewHolderDelegate = OnBindAddressSuggestion
            };

            suggestionsList.SetAdapter(addressSuggestionListAdapter);

            var eBinding = new EBinding();
            // The OneWay flag applies to the entries after it. The last equality entry has the
            // view model on the left, so typed text is pushed into ViewModel.Address while the
            // others update the views.
            eBinding.Add(EqualityFlag.OneWay);
            eBinding.Add(() => addressInputLayout.Error == ViewModel.AddressValidation);
            eBinding.Add(() => addressSuggestionListAdapter.DataSource == ViewModel.Suggestions);
            eBinding.Add(() => saveButton.Enabled == ViewModel.SaveEnabled);
            eBinding.Add(() => ViewModel.Address == addressInput.Text);
            eBinding.Add(saveButton, nameof(saveButton.Click), () => ViewModel.OnSaveClick());
            eBinding.AutoDisposeOnDestroy(ViewLifecycleOwner);

            // DistinctUntilChanged plus the filter hide the keyboard only when SaveEnabled turns
            // from false to true, not on repeated true values.
            ViewModel.OnPropertyChanges(x => x.SaveEnabled)
                .DistinctUntilChanged()
                .Where(enabled => enabled)
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(_ => addressInput.ForceUnfocusKeyboard())
                .AutoDisposeOnDestroy(ViewLifecycleOwner);

            // StartWith shows the current state at once instead of waiting for the first change.
            ViewModel.OnPropertyChanges(x => x.State)
                .StartWith(ViewModel.State)
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(state =>
                {
                    progress.Visibility = Converter.BoolToVisible(state == VisualState.Loading);
                })
                .AutoDisposeOnDestroy(ViewLifecycleOwner);

            // The filter skips values equal to the field's text. That prevents rewriting the text
            // the user just typed, which would reset the cursor and feed back through the binding
            // above.
            ViewModel.OnPropertyChanges(x => x.Address)
                .Where(x => x != addressInput.Text)
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(address =>
                {
                    addressInput.Text = address;
                    addressInput.SetSelection(addressInput.Text.Length);
                }).AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        private void OnBindAddressSuggestion(CachingViewHolder holder, string model, int position,
            CompositeDisposable disposable)
        {
            ((TextView)holder.ItemView).Text = model;

            // The position captured at bind time is sent to the view model, and the click
            // subscription is disposed with this bind's disposable.
            holder.ItemView.RxClick()
                .Subscribe(_ => { ViewModel.OnAddressSuggestionSelected(position); })
                .AddTo(disposable);
        }
    }
}
