/*
 * Converts deserialised onboarding DTOs into the app's OnboardingModel.
 */
using System.Collections.Immutable;
using Lanmerio.Common.AdminTool.Onboardings.DTO;
using Lanmerio.Common.AdminTool.Onboardings.Models;

namespace Lanmerio.Common.AdminTool.Onboardings.Infrastructure
{
    public static class OnboardingsMapper
    {
        /// <summary>
        /// Copies every DTO field into the model one to one, with no checks or defaults. The
        /// Positions and ReceivingMethods lists are passed as references, so the model and the DTO
        /// share the same list instances. ReceivingMethods goes third because the model constructor
        /// expects it there.
        /// </summary>
        public static OnboardingModel ToModel(this OnboardingDTO dto)
        {
            return new OnboardingModel(
                dto.Id,
                dto.Positions,
                dto.ReceivingMethods,
                dto.Priority,
                dto.ShowCount,
                dto.Title,
                dto.Description,
                dto.ButtonText,
                dto.AnimationUrl,
                dto.PictureUrl,
                dto.ActionType,
                dto.NativeContent,
                dto.WebViewUrl,
                dto.Deeplink,
                dto.ClipboardContent);
        }
    }
}
