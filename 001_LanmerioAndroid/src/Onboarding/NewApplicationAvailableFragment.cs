/*
 * Fragment that inflates the new_application_available_fragment layout, with a
 * NewApplicationAvailableViewModel built by the factory passed to the base class.
 */
using System;
using System.Reactive;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Pilot.ViewModels;
using Google.Android.Material.Card;
using Java.Lang;

namespace Lanmerio.Android.Onboarding
{
    internal class NewApplicationAvailableFragment : BaseFragment<NewApplicationAvailableViewModel>
    {
        public NewApplicationAvailableFragment(Func<AndroidX.Fragment.App.Fragment, NewApplicationAvailableViewModel> newViewModel) 
            : base(newViewModel)
        {
        }

        protected override int LayoutId => Resource.Layout.new_application_available_fragment;

        /// <summary>
        /// Closes the whole hosting activity rather than only this fragment. The Unit argument is
        /// ignored, so the method fits an observable of Unit.
        /// </summary>
        private void MoveToMainMain(Unit obj)
        {
            Activity.Finish();
        }
    }
}
