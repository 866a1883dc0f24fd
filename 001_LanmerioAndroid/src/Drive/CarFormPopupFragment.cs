using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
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
    /// <summary>
    /// Base for car form popups; WaitAddingCar completes with the entered car, or null when
    /// dismissed first.
    /// </summary>
    internal abstract class CarFormPopupFragment<T> : BaseBottomSheetDialogFragment<T>
        where T : CarFormViewModel
    {
        private readonly TaskCompletionSource<Car?> _tcs = new TaskCompletionSource<Car?>();

        public CarFormPopupFragment(Func<CarFormViewModel.Parameter, T> newViewModel) : base(thisFragment =>
            newViewModel(thisFragment.RequireNavParam<CarFormViewModel.Parameter>()))
        {
        }

        public override int Theme => Resource.Style.NonDimmedDialog;

        protected override int LayoutId => Resource.Layout.fragment_add_car;

        public Task<Car?> WaitAddingCar() => _tcs.Task;

        /// <summary>
        /// Completing with null before dismissing releases awaiters; if Save already completed the
        /// task, this call has no effect.
        /// </summary>
        public override void Dismiss()
        {
            _tcs.TrySetResult(null);
            base.Dismiss();
        }

        private void OnSaveClick()
        {
            ViewModel!.OnSaveClick();
            // The returned car is built from the form fields and always marked as default.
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
