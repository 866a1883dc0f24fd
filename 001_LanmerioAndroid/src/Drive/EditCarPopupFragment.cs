/*
 * Binds the shared car form popup to EditCarViewModel. The layout, bindings and WaitAddingCar
 * result come from the base class. It only forwards the view model factory, which receives the
 * Parameter read from the fragment arguments.
 */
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

#nullable enable

namespace Lanmerio.Android.Drive
{
    internal class EditCarPopupFragment : CarFormPopupFragment<EditCarViewModel>
    {
        public EditCarPopupFragment(Func<CarFormViewModel.Parameter, EditCarViewModel> newViewModel)
            : base(newViewModel)
        {
        }
    }
}
