using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool.DTO;
using Lanmerio.Common.AdminTool.Models;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Common;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.AdminTool
{
    /// <summary>
    /// Loads the app settings (and at start the device key and extra promotions) from the admin
    /// tool and maps them to models. A refusal with code "update_required" becomes
    /// UpdateRequiredError.
    /// </summary>
    public class AdminToolService : IAdminToolService
    {
        /// <summary>
        /// Compared only with the code of the first error in a refusal body.
        /// </summary>
        private const string UPDATE_REQUIRED = "update_required";

        private readonly IAdminToolApi _api;
        private readonly IStampsApi _stampsApi;
        private readonly IAdminToolAuthorizer _authorizer;
        private readonly IDeviceService _deviceService;

        public AdminToolService(IAdminToolApi api, IStampsApi stampsApi, IAdminToolAuthorizer authorizer, IDeviceService deviceService)
        {
            _api = api;
            _stampsApi = stampsApi;
            _authorizer = authorizer;
            _deviceService = deviceService;
        }

        public async Task<Result<Initialization, DomainError>> Initialize(string deviceUdid, string regionFiasId, string storeId)
        {
            var result = await _api.Initialize(deviceUdid, storeId, regionFiasId, _deviceService.BuildNumberAndOSVersion)
                .CatchErrors()
                .ConfigureAwait(false);

            if (result.IsFailure)
            {
                return Result.Failure<Initialization, DomainError>(ToDomainError(result.Error));
            }

            // ToModel awaits two stamps requests, so a successful Initialize makes three calls in
            // all.
            var appConfig = await ToModel(result.Value.AppConfig).ConfigureAwait(false);
            // Missing extra promotions give an empty list; each present one is mapped by
            // PromotionMapper.
            var extraPromotions = (result.Value.ExtraPromotions ?? new List<ExtraPromotionDto>())
                .Select(PromotionMapper.ToModel)
                .ToList();

            return Result.Success<Initialization, DomainError>(new Initialization(result.Value.Udid, appConfig, extraPromotions));
        }

        public async Task<Result<AppConfig, DomainError>> AppConfig()
        {
            // A failed udid key is mapped straight to a base domain error, with no update check.
            var udidKey = await _authorizer.UdidKey().ConfigureAwait(false);
            if (udidKey.IsFailure)
            {
                return Result.Failure<AppConfig, DomainError>(udidKey.Error.ToBaseDomainError());
            }

            var result = await _api.AppConfig(udidKey.Value, _deviceService.BuildNumberAndOSVersion)
                .CatchErrors()
                .ConfigureAwait(false);

            if (result.IsFailure)
            {
                return Result.Failure<AppConfig, DomainError>(ToDomainError(result.Error));
            }

            return Result.Success<AppConfig, DomainError>(await ToModel(result.Value).ConfigureAwait(false));
        }

        private static DomainError ToDomainError(ServiceError error)
        {
            // Matches only an unsuccessful status whose body parsed as AppConfigDto and whose
            // first error has code update_required. Errors [{code: update_required, message:
            // "Please update"}] give UpdateRequiredError("Please update"). The same code in second
            // place, a null body or another error type falls through to ToBaseDomainError.
            if (error is UnsuccessfulStatusCodeError<AppConfigDto> { Content: { } content }
                && content.Errors?.FirstOrDefault()?.Code == UPDATE_REQUIRED)
            {
                // content.Errors is known to be non-empty here, so First() cannot throw.
                return new UpdateRequiredError(content.Errors.First().Message);
            }

            return error.ToBaseDomainError();
        }

        /// <summary>
        /// The stamps section comes from its own API; when it cannot be read StampsConfig stays null.
        /// </summary>
        private async Task<AppConfig> ToModel(AppConfigDto dto)
        {
            // A null MaintenanceStatus means Disabled and null GameAnimations an empty list; the
            // other DTO values are passed as they come.
            var appConfig = new AppConfig(
                dto.BannerAutoscrollDelay,
                dto.MaintenanceStatus ?? MaintenanceType.Disabled,
                dto.MaintenanceTitle,
                dto.MaintenanceMessage,
                dto.MaintenanceButtonTitle,
                dto.AppVersion,
                dto.RocketRetail,
                dto.YandexMaps,
                dto.Loyalty,
                dto.LoyaltyConfig,
                new GameConfig(
                    dto.GameName,
                    dto.GameEnabled,
                    dto.GameBeginsOn,
                    dto.GameEndsOn,
                    dto.GameUrl,
                    dto.GameCustomSplashAnimationEnabled,
                    dto.GameCustomSplashAnimationUrl,
                    dto.GameAnimations ?? new List<GameAnimation>(),
                    dto.GameButtonText,
                    dto.GamePopupText,
                    dto.GameBannerEnabled,
                    dto.GameBannerAnimationUrl,
                    dto.GameBannerImageUrl),
                new FeedbackConfig(dto.FeedbackPhoneNumber, dto.FeedbackEmail),
                dto.DigeneticaEnabled,
                dto.AutohintsEnabled,
                dto.MainInformerText,
                dto.PriceCheckerEnabled,
                dto.PricecheckerAudience,
                dto.PriceCheckerMWEventsEnabled,
                dto.GiftCardsEnabled,
                dto.IsChatEnabled);

            // The two stamps requests run one after the other, and both must succeed for
            // StampsConfig to be set. A failure of either leaves it null.
            var section = await _stampsApi.SectionVisible().CatchErrors().ConfigureAwait(false);
            var informers = await _stampsApi.GetInformers().CatchErrors().ConfigureAwait(false);
            if (section.IsSuccess && informers.IsSuccess)
            {
                appConfig.StampsConfig = new StampsConfig(
                    informers.Value.ProductStampsInformer,
                    informers.Value.ExpirationInformerText,
                    informers.Value.ExpirationInformerLink,
                    section.Value.SegmentCode,
                    section.Value.Active,
                    section.Value.IsForEmployees,
                    section.Value.IsForSegment,
                    section.Value.StartDate,
                    section.Value.EndDate,
                    section.Value.ShowStampsAtHomeScreen,
                    section.Value.ShowStampsInHistory,
                    section.Value.AllowStampsTransfer);
            }

            // Returned whether or not the stamps requests succeeded, so stamps problems never turn
            // Initialize or AppConfig into a failure.
            return appConfig;
        }
    }
}
