/*
 * Shows a bottom-sheet dialog for a chat message that failed to send, with a title and resend and
 * delete buttons whose texts come from the view model. The view model is built from the navigation
 * parameter, each click triggers the matching command, and the dialog dismisses itself when
 * CloseCommand fires; the bindings and the subscription end with the view lifecycle.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.SupportChat;
using EBind;

using Fragment = AndroidX.Fragment.App.Fragment;

namespace Lanmerio.Android.SupportChat
{
	internal class SupportChatSendErrorFragment : BaseBottomSheetDialogFragment<SupportChatSendErrorViewModel>
	{
		/// <summary>
		/// The factory receives the fragment and reads its required navigation parameter, so the
		/// fragment must be opened with a SupportChatSendErrorViewModel.Parameter.
		/// </summary>
		public SupportChatSendErrorFragment(Func<SupportChatSendErrorViewModel.Parameter, SupportChatSendErrorViewModel> newViewModel) :
			base(thisFragment => newViewModel(thisFragment.RequireNavParam<SupportChatSendErrorViewModel.Parameter>()))
		{
		}

		protected override int LayoutId => Resource.Layout.fragment_support_chat_error_sent_message_popup;
		public override int Theme => Resource.Style.AppTheme_FullScreenDialog;

		public override void OnViewCreated(View view, Bundle? savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			Cancelable = true;

			var titleView = view.FindViewById<TextView>(Resource.Id.fragment_support_chat_send_file_error_title)!;
			var resendView = view.FindViewById<Button>(Resource.Id.btn_resend)!;
			var deleteView = view.FindViewById<Button>(Resource.Id.btn_cancel)!;

			titleView.Text = ViewModel.Title;
			resendView.Text = ViewModel.ResendText;
			deleteView.Text = ViewModel.DeleteText;

			new EBinding()
				.Add(resendView, nameof(Button.Click), ViewModel.ResendCommand.Trigger)
				.Add(deleteView, nameof(Button.Click), ViewModel.DeleteCommand.Trigger)
				.AutoDisposeOnDestroy(ViewLifecycleOwner);

			ViewModel.CloseCommand.SafeSubscribe(_ => Dismiss(), ViewLifecycleOwner);
		}
	}
}
