/*
 * Forms the base of bottom-sheet popups that edit car details (number, color, brand) through a
 * CarFormViewModel, and report the result to an awaiting caller. After the view is created, the
 * fields and error labels are bound to the view model. Save builds a Car from the view model's
 * current values and completes the task. The view model's CloseCommand dismisses the popup.
 * Dismiss and OnDismiss complete the task with null, but only if Save has not set it first.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.Drive;
using Lanmerio.Common.Ecom.Drive;
using Lanmerio.Common.Helpers;
using EBind;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using System.Reactive;
using System.Threading.Tasks;

#nullable enable

namespace Lanmerio.Android.Drive
{
    internal abstract class CarFormPopupFragment<T> : BaseBottomSheetDialogFragment<T>
        where T : CarFormViewModel
    {
        /// <summary>
        /// Set only through TrySetResult. The first of save, Dismiss or OnDismiss fixes the value.
        /// </summary>
        private readonly TaskCompletionSource<Car?> _tcs = new TaskCompletionSource<Car?>();

        /// <summary>
        /// Subclasses pass a factory that receives the Parameter stored in the fragment arguments.
        /// Callers must set the arguments before showing the popup.
        /// </summary>
        public CarFormPopupFragment(Func<CarFormViewModel.Parameter, T> newViewModel) : base(thisFragment =>
            newViewModel(thisFragment.RequireNavParam<CarFormViewModel.Parameter>()))
        {
        }

        public override int Theme => Resource.Style.NonDimmedDialog;

        protected override int LayoutId => Resource.Layout.fragment_add_car;

        /// <summary>
        /// Resolves to the saved car, or null if the popup closes without a save.
        /// </summary>
        public Task<Car?> WaitAddingCar() => _tcs.Task;

        public override void OnViewCreated(View view, global::Android.OS.Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var title = view.FindViewById<TextView>(Resource.Id.add_car_title)!;
            var description = view.FindViewById<TextView>(Resource.Id.add_car_description)!;
            var numberLayout = view.FindViewById<TextInputLayout>(Resource.Id.add_car_number_layout)!;
            var number = view.FindViewById<TextInputEditText>(Resource.Id.add_car_number)!;
            var colorLayout = view.FindViewById<TextInputLayout>(Resource.Id.add_car_color_layout)!;
            var color = view.FindViewById<TextInputEditText>(Resource.Id.add_car_color)!;
            var brandLayout = view.FindViewById<TextInputLayout>(Resource.Id.add_car_brand_layout)!;
            var brand = view.FindViewById<TextInputEditText>(Resource.Id.add_car_brand)!;
            var errorTitle = view.FindViewById<TextView>(Resource.Id.add_car_error_title)!;
            var errorMessage = view.FindViewById<TextView>(Resource.Id.add_car_error_message)!;
            var saveButton = view.FindViewById<MaterialButton>(Resource.Id.add_car_save_button)!;

            title.Text = ViewModel!.Title;
            description.Text = ViewModel.Description;
            description.Visibility = Converter.BoolToVisible(ViewModel.IsDescriptionVisible);
            numberLayout.Hint = ViewModel.CarNumberTextFieldHint;
            colorLayout.Hint = ViewModel.CarColorTextFieldHint;
            brandLayout.Hint = ViewModel.CarBrandTextFieldHint;
            saveButton.Text = ViewModel.SaveButtonText;

            // The error title and message are visible only while the view model's state is Error.
            // The save button's enabled state follows SaveButtonEnabled.
            new EBinding
            {
                () => number.Text == ViewModel.CarNumber,
                () => color.Text == ViewModel.CarColor,
                () => brand.Text == ViewModel.CarBrand,
                () => errorTitle.Text == ViewModel.ErrorTitle,
                () => errorMessage.Text == ViewModel.ErrorMessage,
                () => errorTitle.Visibility == Converter.BoolToVisible(ViewModel.State == VisualState.Error),
                () => errorMessage.Visibility == Converter.BoolToVisible(ViewModel.State == VisualState.Error),
                () => saveButton.Enabled == ViewModel.SaveButtonEnabled,
                { saveButton, nameof(View.Click), OnSaveClick },
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);

            // The subscription ends with the view lifecycle, so a close request after the view is
            // destroyed is not acted on.
            ViewModel.CloseCommand.SafeSubscribe(_ => Dismiss(), ViewLifecycleOwner);
        }

        public override void Dismiss()
        {
            // Sets null before the base dismiss runs, so an awaiting caller resumes even when
            // closed in code. After a save, the car result stands.
            _tcs.TrySetResult(null);
            base.Dismiss();
        }

        /// <summary>
        /// Covers dialogs closed by the user, such as a swipe or a tap outside, which do not pass
        /// through Dismiss.
        /// </summary>
        public override void OnDismiss(IDialogInterface dialog)
        {
            _tcs.TrySetResult(null);
            base.OnDismiss(dialog);
        }

        /// <summary>
        /// The view model's save runs first, and the Car is then built from the values it holds
        /// afterwards. Every car produced here is marked as default. The popup is not dismissed
        /// here.
        /// </summary>
        private void OnSaveClick()
        {
            ViewModel!.OnSaveClick();
            Car savedCar = new Car()
            {
                CarNumber = ViewModel.CarNumber,
                CarColor = ViewModel.CarColor,
                CarMark = ViewModel.CarBrand,
                IsDefault = true,
            };
            _tcs.TrySetResult(savedCar);
        }
    }
}
