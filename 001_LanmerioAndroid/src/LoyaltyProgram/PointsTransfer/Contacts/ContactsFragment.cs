/*
 * Full-screen bottom sheet that lists contacts and hands the chosen phone number back to the
 * fragment that opened it. A row tap goes to the view model through OnContactSelected. Its
 * SetNumberAndCloseCommand then emits the value, which is passed to ReturnResult before the sheet
 * dismisses itself. The transfer screen opens this sheet as its target fragment and takes strings
 * through its string result receiver.
 */
using System;
using System.Reactive.Disposables;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Points;

namespace Lanmerio.Android.LoyaltyProgram.PointsTransfer.Contacts
{
    internal class ContactsFragment : BaseBottomSheetDialogFragment<ContactsViewModel>
    {
        public ContactsFragment(Func<AndroidX.Fragment.App.Fragment, ContactsViewModel> newViewModel) : base(newViewModel)
        {
        }

        private View _progressLayout;

        public override int Theme => Resource.Style.Theme_Lanmerio_BottomSheetDialog;

        protected override int LayoutId => Resource.Layout.social_status_contacts;

        protected override bool FullScreen => true;

        public override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // This is subscribed in OnCreate with the fragment as its lifetime, so the result path
            // exists before any view does. The result is returned before Dismiss removes the
            // sheet.
            ViewModel.SetNumberAndCloseCommand.SafeSubscribe(x =>
            {
                this.ReturnResult(x);
                this.Dismiss();
            }, this);
        }


        /// <summary>
        /// Fills one row from cached views with the contact's initials, full name and phone,
        /// exactly as the view model holds them.
        /// </summary>
        private static void OnBindContact(CachingViewHolder holder, ContactViewModel item, int position, CompositeDisposable disposable)
        {
            var initialsTextView = holder.FindCachedView<TextView>(Resource.Id.initials)!;
            var nameTextView = holder.FindCachedView<TextView>(Resource.Id.full_name)!;
            var contactTextView = holder.FindCachedView<TextView>(Resource.Id.phone)!;

            initialsTextView.Text = item.Initials;
            nameTextView.Text = item.FullName;
            contactTextView.Text = item.Phone;
        }


        void OnContactSelected(CachingViewHolder cachingViewHolder, ContactViewModel contactViewModel, int position)
        {
            this.ViewModel.OnContactSelected(contactViewModel);
        }
    }
}
