using System;
using Lanmerio.Common.Drive;

#nullable enable

namespace Lanmerio.Android.Drive
{
    /// <summary>
    /// Car form popup whose view model is AddCarViewModel; layout, theme and result handling all
    /// come from CarFormPopupFragment.
    /// </summary>
    internal class AddCarPopupFragment : CarFormPopupFragment<AddCarViewModel>
    {
        public AddCarPopupFragment(Func<CarFormViewModel.Parameter, AddCarViewModel> newViewModel)
            : base(newViewModel)
        {
        }
    }
}
