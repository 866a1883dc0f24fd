/*
 * Holds one onboarding as the app uses it: where it is placed, its priority and show count, its
 * texts and media, and what its button does.
 */
using System.Collections.Generic;
using Lanmerio.Common.Ecom.AddressStoreSelection;

namespace Lanmerio.Common.AdminTool.Onboardings.Models
{
    public class OnboardingModel
    {
        /// <summary>
        /// Stores every argument as given, with no null checks or copying. A null text or list from
        /// the DTO stays null here, and each list is the same instance the caller passed.
        /// </summary>
        public OnboardingModel(
            string id,
            List<OnboardingPositionType> positions,
            List<ReceivingMethod> receivingMethods,
            int priority,
            int showCount,
            string title,
            string description,
            string buttonText,
            string animationUrl,
            string pictureUrl,
            OnboardingActionType actionType,
            string nativeContent,
            string webViewUrl,
            string deeplink,
            string clipboardContent)
        {
            Id = id;
            Positions = positions;
            Priority = priority;
            ShowCount = showCount;
            Title = title;
            Description = description;
            ButtonText = buttonText;
            AnimationUrl = animationUrl;
            PictureUrl = pictureUrl;
            ActionType = actionType;
            NativeContent = nativeContent;
            WebViewUrl = webViewUrl;
            Deeplink = deeplink;
            ClipboardContent = clipboardContent;
            ReceivingMethods = receivingMethods;
        }

        /// <summary>
        /// Every property has a public setter, so any holder of a model can change it after
        /// mapping.
        /// </summary>
        public string Id { get; set; }
        public List<OnboardingPositionType> Positions { get; set; }
        /// <summary>
        /// Priority and ShowCount are plain integers; no range is enforced here.
        /// </summary>
        public int Priority { get; set; }
        public int ShowCount { get; set; }

        public string Title { get; set; }
        public string Description { get; set; }
        public string ButtonText { get; set; }
        public string AnimationUrl { get; set; }
        public string PictureUrl { get; set; }

        public OnboardingActionType ActionType { get; set; }
        public string NativeContent { get; set; }
        public string WebViewUrl { get; set; }
        public string Deeplink { get; set; }
        public string ClipboardContent { get; set; }
        public List<ReceivingMethod> ReceivingMethods { get; set; }
    }
}
