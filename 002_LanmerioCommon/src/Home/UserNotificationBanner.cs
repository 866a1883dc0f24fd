using System;
using Lanmerio.Common.AdminTool.Models;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Common.Home
{
    /// <summary>
    /// The notice at the top of the home screen: the admin's informer text, or, when a newer app
    /// version is published, an update notice that opens the update popup on tap.
    /// </summary>
    public class UserNotificationBanner
    {
        private const string SoftUpdateText = "Доступна новая версия приложения. <b>Обновить</b>";

        private UserNotificationBanner(string htmlText, bool isSoftUpdate, Action onSoftUpdateClicked)
        {
            HtmlText = htmlText;
            IsSoftUpdate = isSoftUpdate;
            OnSoftUpdateClicked = onSoftUpdateClicked;
        }

        public string HtmlText { get; }

        public bool IsSoftUpdate { get; }

        public Action OnSoftUpdateClicked { get; }

        /// <summary>
        /// Null when there is no config, no informer text and no newer version than the running one.
        /// </summary>
        public static UserNotificationBanner CreateOrNull(AppConfig appConfig, Action onSoftUpdateClicked)
        {
            if (appConfig == null)
            {
                return null;
            }

            if (!string.IsNullOrWhiteSpace(appConfig.MainInformerText))
            {
                return new UserNotificationBanner(appConfig.MainInformerText, false, null);
            }

            if (Version.TryParse(appConfig.AppVersion?.New, out var newVersion)
                && Version.TryParse(AppInfo.VersionString, out var currentVersion)
                && newVersion > currentVersion)
            {
                return new UserNotificationBanner(SoftUpdateText, true, onSoftUpdateClicked);
            }

            return null;
        }
    }
}
