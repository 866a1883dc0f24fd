/*
 * Shows a bottom-sheet dialog for a file that failed to send, with a title, an error message, and
 * resend and delete buttons. The view model is built from the navigation token. Resend triggers
 * ResendCommand, while the delete button triggers CloseCommand, which only closes the dialog
 * through the same subscription that dismisses it. The bindings and the subscription end with the
 * view lifecycle.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.SupportChat;
using EBind;

using Fragment = AndroidX.Fragment.App.Fragment;

namespace Lanmerio.Android.SupportChat
{
	internal sealed class SupportChatSendFileFragment : BaseBottomSheetDialogFragment<SupportChatSendFileViewModel>
	{
		/// <summary>
		/// The fragment must be opened with a BrokerToken in its navigation arguments, which is
		/// used to build the view model.
		/// </summary>
		public SupportChatSendFileFragment(Func<BrokerToken, SupportChatSendFileViewModel> vmFactory) :
			base(thisFragment => vmFactory(thisFragment.RequireNavToken()))
		{ }

		protected override int LayoutId => Resource.Layout.fragment_support_chat_file_error_send_popup;
		public override int Theme => Resource.Style.AppTheme_FullScreenDialog;

		public override void OnViewCreated(View view, Bundle? savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			Cancelable = true;

			var titleView = view.FindViewById<TextView>(Resource.Id.fragment_support_chat_send_file_error_title)!;
			var messageView = view.FindViewById<TextView>(Resource.Id.fragment_support_chat_send_file_error_message)!;
			var resendView = view.FindViewById<Button>(Resource.Id.btn_resend)!;
			var deleteView = view.FindViewById<Button>(Resource.Id.btn_cancel)!;

			titleView.Text = ViewModel.Title;
			messageView.Text = ViewModel.ErrorText;
			resendView.Text = ViewModel.ResendText;
			deleteView.Text = ViewModel.DeleteText;

			new EBinding()
				.Add(resendView, nameof(Button.Click), ViewModel.ResendCommand.Trigger)
				.Add(deleteView, nameof(Button.Click), ViewModel.CloseCommand.Trigger)
				.AutoDisposeOnDestroy(ViewLifecycleOwner);

			ViewModel.CloseCommand.SafeSubscribe(_ => Dismiss(), ViewLifecycleOwner);
		}
	}
}
