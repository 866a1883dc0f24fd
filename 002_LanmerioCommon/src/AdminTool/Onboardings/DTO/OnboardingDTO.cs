using System.Collections.Generic;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Newtonsoft.Json;

namespace Lanmerio.Common.AdminTool.Onboardings.DTO
{
    /// <summary>
    /// Slide record as returned by the admin tool API. The JsonProperty names must match the
    /// server's keys exactly.
    /// </summary>
    public class OnboardingDTO
    {
        /// <summary>
        /// Идентиификатор
        /// </summary>
        [JsonProperty("guid")]
        public string Id { get; set; }

        /// <summary>
        /// Расположение
        /// </summary>
        [JsonProperty("position", ItemConverterType = typeof(EnumMemberJsonConverter<OnboardingPositionType>))]
        public List<OnboardingPositionType> Positions { get; set; }

        /// <summary>
        /// Приоритет 0..n
        /// </summary>
        [JsonProperty("priority")]
        public int Priority { get; set; }

        /// <summary>
        /// Количество повторов 0..n
        /// </summary>        
        [JsonProperty("show_count")]
        public int ShowCount { get; set; }

        /// <summary>
        /// Заголовок
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Описание
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Текст кнопки
        /// </summary>
        [JsonProperty("button_text")]
        public string ButtonText { get; set; }

        /// <summary>
        /// Url анимации
        /// </summary>
        [JsonProperty("animationUrl")]
        public string AnimationUrl { get; set; }

        /// <summary>
        /// Url картинки
        /// </summary>
        [JsonProperty("pictureUrl")]
        public string PictureUrl { get; set; }

        /// <summary>
        /// Тип действия Кнопки
        /// </summary>
        [JsonProperty("button_action")]
        [JsonConverter(typeof(EnumMemberJsonConverter<OnboardingActionType>))]
        public OnboardingActionType ActionType { get; set; }

        /// <summary>
        /// Нативный Webview
        /// </summary>
        [JsonProperty("webview_native")]
        public string NativeContent { get; set; }

        /// <summary>
        /// Url Webview
        /// </summary>
        [JsonProperty("webview_url")]
        public string WebViewUrl { get; set; }

        /// <summary>
        /// DeepLink
        /// </summary>
        [JsonProperty("deeplink")]
        public string Deeplink { get; set; }

        /// <summary>
        /// Text copied to the clipboard when the button action is Clipboard.
        /// </summary>
        [JsonProperty("clipboard_text")]
        public string ClipboardContent { get; set; }

        /// <summary>
        /// Each item is converted to ReceivingMethod through EnumMemberJsonConverter, the same way
        /// as position.
        /// </summary>
        [JsonProperty("delivery_type", ItemConverterType = typeof(EnumMemberJsonConverter<ReceivingMethod>))]
        public List<ReceivingMethod> ReceivingMethods { get; set; }
    }
}
