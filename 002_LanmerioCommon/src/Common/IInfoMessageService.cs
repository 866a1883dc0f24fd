/*
 * Lets shared view models ask the platform layer for feedback to the user without knowing how it
 * is drawn. Most calls are fire-and-forget requests for snackbars, screens and alerts, and the
 * awaitable ones complete with the button the user picked.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.AppConfigError;
using Lanmerio.Common.PersonalCabinet.Authorization;
using Lanmerio.Common.Vpn;

namespace Lanmerio.Common.Common
{
	/// <summary>
	/// Snackbars, alerts and the app-wide screens that the platform shows on a view model's request.
	/// </summary>
	public interface IInfoMessageService
	{
		void ShowSuccessfulLogin(SuccessfulLoginViewModel.Parameter parameter = null);

		void ShowSuccessfulSignUp(SuccessfulSignUpViewModel.Parameter parameter);

		/// <summary>
		/// Called with no arguments, it shows the UnknownError kind as closeable.
		/// </summary>
		void ShowCommonError(FullscreenErrorType errorType = FullscreenErrorType.UnknownError, bool closeable = true, Action onNext = null);

		void ShowBlockedAccountError();

		void ShowNotImplementedMessage();

		void ShowSnackbar(string message, SnackbarImage image = SnackbarImage.Attention, int seconds = 0);

		void ShowAlert(string title, string message, AlertButton[] alertButtons, CancellationToken token = default,
			bool isCanceledOnTouchOutside = true, bool isCanceledOnBack = true);

		/// <summary>
		/// Awaitable form of ShowAlert; the task completes with the chosen button.
		/// </summary>
		Task<AlertButton> ShowAlertAsync(string title, string message, AlertButton[] alertButtons, CancellationToken token = default);

		/// <summary>
		/// Returns the text typed into the alert's field together with the pressed button.
		/// </summary>
		Task<(AlertButton button, string textFieldText)> ShowTextFieldAlertAsync(string title, string message, AlertButton[] alertButtons,
			CancellationToken token = default);

		void ShowMaintenanceScreen(MaintenanceViewModel.Parameter parameter);

		void ShowVpnScreen(VpnViewModel.Parameter parameter);

		Task<AlertButton> ShowDialogAsync(string title, string message, params AlertButton[] alertButtons);

		void ShowHomePage();
	}
}
