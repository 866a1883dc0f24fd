/*
 * Backs the cashback bottom sheet, which shows the user's loyalty QR code with fixed label texts.
 * It writes a user-action log entry each time the screen resumes.
 */
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Logs;
using Lanmerio.Common.PersonalCabinet;

namespace Lanmerio.Common.Cashback
{
    public class CashbackBottomSheetViewModel : ScreenViewModel
    {
        private readonly ILogService _logService;

        public string QrCode { get; }

        public string CloseButtonText => "Закрыть";
        public string TopLabelText => "Показать карту лояльности";
        public string BottomLabelText => "Предъявите код кассиру\nпри совершении покупки в ПРИМЕРМАРКЕТ";

        public CashbackBottomSheetViewModel(IUserContext userContext, ILogService logService)
        {
            // QrCode is get-only and is read from the profile once, at construction, so later
            // profile changes do not reach an open sheet.
            this.QrCode = userContext.Profile.CashbackQrCode;
            _logService = logService;
        }

        public override async Task OnResumed()
        {
            await base.OnResumed();
            // The base resume logic completes first, and only then is the log entry written.
            _logService.LogInfo(nameof(CashbackBottomSheetViewModel), "Открыт экран кэшбэк", LogType.UserAction, SystemType.MobileApp);
        }
    }
}
