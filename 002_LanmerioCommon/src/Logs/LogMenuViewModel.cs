/*
 * Lists log entries and lets the user send the log to the admin panel or export it to the device.
 * Start and a successful send both refill the list through ReadLog, and each long operation
 * switches State to InProgress and back to Default so the view can show progress.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using AsyncAwaitBestPractices;
using CSharpFunctionalExtensions;
using System.Linq;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.Logs
{
	public class LogMenuViewModel : ScreenViewModel
	{
		const string _errorMessage = "Не удалось отправить логи, повторите попытку";

		readonly ILogService _logService;
		readonly IInfoMessageService _infoMessageService;
		readonly IUserContext _userContext;
		readonly IEcomContext _ecomContext;

		List<Log> _log;

		public ObservableRangeCollection<LogItemViewModel> LogItemViewModels { get; } = new ObservableRangeCollection<LogItemViewModel>();

		public string SendLogsButtonText { get; } = "Отправить лог в админ. панель";
		
		public LogMenuViewModel(
			ILogService logService, 
			IInfoMessageService infoMessageService,
			IUserContext userContext,
			IEcomContext ecomContext)
		{
			_logService = logService;
			_infoMessageService = infoMessageService;
			_userContext = userContext;
			_ecomContext = ecomContext;

			// Each construction writes a user-action entry through the same service the screen
			// later reads from.
			_logService.LogInfo("Open log menu", "User opened log menu", LogType.UserAction, SystemType.MobileApp);
		}

		VisualState _state = VisualState.Default;
		public VisualState State
		{
			get { return _state; }
			private set 
			{
				// Assigning the current value again raises no PropertyChanged.
				if (_state == value)
					return;

				_state = value;
				RaisePropertyChanged(nameof(State));
			} 
		}

		public string ScreenTitle
		{
			get
			{
				return "Логи";
			}
		}

		public async Task SendLogsAsync()
		{
			State = VisualState.InProgress;

			var response = await _logService.SendLogs();

			if (response.IsFailure)
			{
				// _errorMessage has no braces, so Format only fills the appended placeholder: a
				// server message "timeout" gives the fixed text, a new line, the reply label and
				// "timeout".
				if (!string.IsNullOrEmpty(response.Error?.Message))
				{
					_infoMessageService.ShowSnackbar(string.Format(_errorMessage + "{0}", "\nОтвет: " + response.Error.Message), SnackbarImage.Error);
				}
				else
				{
					_infoMessageService.ShowSnackbar(string.Format(_errorMessage), SnackbarImage.Error);
				}
			}
			else
			{
				await ReadLog();
				_infoMessageService.ShowSnackbar("Логи успешно отправлены", SnackbarImage.Success);
			}

			State = VisualState.Default;
		}

		public override async Task Start()
		{
			State = VisualState.InProgress;

			await base.Start();
			await ReadLog();

			State = VisualState.Default;
		}

		public async Task ReadLog()
		{
			_log = await _logService
				.ReadLogAsyncBackwards();

			// ReplaceRange swaps the whole contents instead of appending, so repeated reads don't
			// duplicate rows.
			LogItemViewModels.ReplaceRange(_log.Select(x => new LogItemViewModel(x)));
		}

		public void ExportLogsClick()
		{
			// SafeFireAndForget lets the click handler return at once while the export runs on,
			// without rethrowing its exceptions to the caller.
			ExportLogsAsync().SafeFireAndForget();
		}

		async Task ExportLogsAsync()
		{
			State = VisualState.InProgress;

			var result = await _logService.ExportLogs();

			// State is reset before the result is checked, so progress clears before any error
			// snackbar; a successful export shows no message.
			State = VisualState.Default;

			if (result.IsFailure)
			{
				_infoMessageService.ShowSnackbar("Ошибка сохранения логов на устройство", SnackbarImage.Error);
			}
		}
	}
}
