/*
 * A bottom sheet whose title, message and button text are copied once from the view model when the
 * view is made. Its one button dismisses the sheet and then calls NavigateToOrders if the opener
 * has set it.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Drive;
using EBind;

namespace Lanmerio.Android.Drive
{
    /// <summary>
    /// Tells that the order is on its way to the car; the button closes it and, when set, takes
    /// the opener back to its orders.
    /// </summary>
    internal class AlreadyBringingPopupFragment : BaseBottomSheetDialogFragment<AlreadyBringingPopupViewModel>
    {
        public AlreadyBringingPopupFragment(Func<AndroidX.Fragment.App.Fragment, AlreadyBringingPopupViewModel> newViewModel) : base(newViewModel)
        {
        }

        protected override int LayoutId => Resource.Layout.fragment_already_bringing_popup;

        /// <summary>
        /// Set by the opener; when it is null, the button only dismisses the sheet.
        /// </summary>
        public Action NavigateToOrders;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var title = view.FindViewById<TextView>(Resource.Id.already_bringing_title);
            var message = view.FindViewById<TextView>(Resource.Id.already_bringing_message);
            var button = view.FindViewById<Button>(Resource.Id.already_bringing_button);

            title.Text = ViewModel.Title;
            message.Text = ViewModel.Message;
            button.Text = ViewModel.ButtonText;

            // The click binding is disposed when the view lifecycle is destroyed, so a recreated
            // view binds anew.
            new EBinding
            {
                { button, nameof(View.Click), OnButtonClick }
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        private void OnButtonClick()
        {
            // Dismiss is asked for first; the callback runs after it.
            Dismiss();
            NavigateToOrders?.Invoke();
        }
    }
}
