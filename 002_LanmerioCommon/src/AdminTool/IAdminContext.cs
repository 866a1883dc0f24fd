using Lanmerio.Common.AdminTool.Models;
using CSharpFunctionalExtensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using System.Collections.ObjectModel;
using Akavache;
using System.Reactive.Linq;
using System.Collections.Concurrent;
using Lanmerio.Common.AdminTool.Enums;

namespace Lanmerio.Common.AdminTool
{
    /// <summary>
    /// Contract for the shared admin-tool state: app settings, promotions, extra promotions and
    /// per-session display flags. Raises PropertyChanged so bound screens refresh.
    /// </summary>
    public interface IAdminContext : INotifyPropertyChanged
    {
		/// <summary>
		/// Lets callers check for a loaded config without touching AppConfig.
		/// </summary>
		bool AppConfigIsNotNull { get; }

		public string LastNewAppVersion { get; set; }

		/// <summary> 
		/// Настройки приложения, загружаемые при старте,
		/// и обновляемые при каждом восстановлении интернет-соединения.
		/// NotNull. Может быть заглушкой с предустановленными значениями, если AdminTool не отвечает или замедлено время ответа.
		/// </summary>
		AppConfig AppConfig { get; }

        /// <summary>
        /// Признак, что онбординги (до входа или в первый раз после входа) уже были показны в сессии
        /// </summary>
        bool ShowedStartOnboardingsThisSession { get; }

        /// <summary>
        /// Признак, что тултайп уже был показан в сессии
        /// </summary>
        bool ShowedTooltipThisSession { get; }

        /// <summary>
        /// Показывался ли уже эко-чек
        /// </summary>
        bool ShowedEcoCheck { get; }

        /// <summary>
        /// Был ли уже показан анимированный попап
        /// </summary>
        bool ShowedGameAnimationPopup { get; }

        /// <summary>
        /// Settable, unlike the other show flags, so the UI can record a "don't show again" choice.
        /// </summary>
        bool GamePopupDontShowFlag { get; set; }

        /// <summary>
        /// Время последнего показа попапа
        /// </summary>
        DateTime GamePopupLastShowTime { get; }

        /// <summary>
        /// Кастомная ссылка на сплеш. Для совместимости длля разных файмволков - слой интерфейсов работает только с ключами.
        /// </summary>
        string CustomSplashAnimationKey { get; set; }

        /// <summary>
        /// Seeds the context with data already obtained at startup, so AppConfig is populated
        /// before the first GetAppConfig call.
        /// </summary>
        void InitializeAppConfigAndExtraPromotionAtAppStart(AppConfig appConfig, List<ExtraPromotion> extraPromotions);

        /// <summary>
        /// Получить настройки приложения.
        /// NotNull. Может быть заглушкой с предустановленными значениями, если AdminTool не отвечает или замедлено время ответа.
        /// </summary>
        Task<Result<AppConfig, DomainError>> GetAppConfig();


        /// <summary>
        /// Обновить настройки приложения если интернет соединение восстановлено.
        /// Здесь мы синхронизируем hot key и ссылку на галерею.
        /// </summary>
        Task<Result<AppConfig, DomainError>> SyncAppConfig();

        /// <summary>
        /// Указания контексту какие действия нужно выполнить, если мы выходим из приложения,
        /// очищаем данные пользователя, заменяем token на временный
        /// </summary>
        Task CleanDeinitialize();

        // релевантные и бессрочные предложения для региона
        ReadOnlyObservableCollection<Promotion> Promotions { get; }
        /// <summary>
        /// Emits the whole list on each change, not a diff; subscribers should replace their copy.
        /// </summary>
        IObservable<IReadOnlyList<Promotion>> PromotionsChanged { get; }
        /// <summary>
        /// forceUpdate asks for a fresh load instead of the data already held.
        /// </summary>
        Task<Result<List<Promotion>, DomainError>> GetPromotions(bool forceUpdate = false);

        // описание предложения
        Task<Result<Promotion, DomainError>> Promotion(int id);

        // мои предложения
        bool IsMyOfferViewed(int id);
        /// <summary>
        /// Pair with IsMyOfferViewed; CountOfNewMyOffers depends on these saved ids.
        /// </summary>
        void SaveViewedMyOfferId(int id);
        int CountOfNewMyOffers { get; }

        /// <summary>
        /// A method rather than a property, so each call may build a new list.
        /// </summary>
        List<ExtraPromotion> ExtraPromotions();

        /// <summary>
        /// Refreshes the list returned by ExtraPromotions.
        /// </summary>
        Task UpdateExtraPromotions();
        /// <summary>
        /// Picks the animation to show next.
        /// </summary>
        GameAnimation GetNextGameAnimation();
        /// <summary>
        /// Records an extra promotion as shown; IsShowedExtraPromotion reads this record.
        /// </summary>
        void AddShowedExtraPromotion(int id);
        bool IsShowedExtraPromotion(int id);

        /// <summary>
        /// Метод нужно вызывать когда мы показали онбординги до входа или в первый раз после входа
        /// </summary>
        void OnStartOnboardingsShown();

        /// <summary>
        /// Метод нужно вызывать когда мы показали тултайп
        /// </summary>
        void OnTooltipPopupShown();

        /// <summary>
        /// Метод нужно вызывать когда был показан эко-чек
        /// </summary>
        void OnEcoCheckShown();

        /// <summary>
        /// Sets ShowedGameAnimationPopup.
        /// </summary>
        void OnGameAnimationPopupShown();

        /// <summary>
        /// Call after showing the game popup; GamePopupLastShowTime reflects the latest show.
        /// </summary>
        void OnGamePopupShown();

		/// <summary>
		/// Метод для определения нужно ли показывать тултайп
		/// </summary>
		bool ShouldShowTooltipPopup(int limit);

        /// <summary>
        /// Whether a game promotion is running now; check this before showing game popups.
        /// </summary>
        bool IsGameActive();
    }
}
