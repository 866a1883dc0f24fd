/*
 * Signs the user out and restarts the app. RequestForLogoutDueTokenFailure merges bursts of
 * token-failure reports into one. Each call takes a new id and waits one second; only the call
 * still holding the latest id shows the session-expired dialog and then logs out.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.PersonalCabinet;

namespace Lanmerio.Common.Common
{
    public class LogoutService : ILogoutService
    {
        private readonly IUserContext _userContext;
        private readonly IRestartService _restartService;
        private readonly IInfoMessageService _infoMessageService;
        private volatile int _logoutRequestId;

        public LogoutService(IUserContext userContext, IRestartService restartService, IInfoMessageService infoMessageService)
        {
            _userContext = userContext;
            _restartService = restartService;
            _infoMessageService = infoMessageService;
        }

        protected void OnLogout()
        {
            _restartService.Restart();
        }

        public void Logout()
        {
            _userContext.LogOut();
            OnLogout();
        }

        public async void RequestForLogoutDueTokenFailure()
        {
            var id = Interlocked.Increment(ref _logoutRequestId);
            await Task.Delay(1000);
            // Three calls within one second get ids 1, 2 and 3; after their delays only id 3 still
            // matches, so only one dialog appears.
            if (id != _logoutRequestId)
            {
                return;
            }
            
            var buttons = new[]
            {
                new AlertButton {Title = "Ok", Type = ActionType.Positive}
            };

            await _infoMessageService.ShowDialogAsync("Сессия устарела","Будет выполнен выход", buttons);
            // Logout runs only after the dialog task has completed.
            Logout();
        }
    }
}
