/*
 * Where an onboarding appears and what its action does, each mapped by EnumMember to a snake_case
 * wire name.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace Lanmerio.Common.AdminTool.Onboardings
{
    public enum OnboardingPositionType
    {
        [EnumMember(Value = "before_auth")]
        BeforeAuth,

        [EnumMember(Value = "home_page")]
        HomePage,

        [EnumMember(Value = "loyalty_page")]
        LoyaltyPage,

        [EnumMember(Value = "before_app_buy_one_click_searching")]
        BeforeAppBuyOneClickSearching,

        /// <summary>
        /// The onboardings shown at app start, before sign-in.
        /// </summary>
        AppStart = BeforeAuth,
        /// <summary>
        /// Login is a second alias of BeforeAuth, so BeforeAuth, AppStart and Login all equal 0 and
        /// compare equal.
        /// </summary>
        Login = BeforeAuth
    }

    public enum OnboardingActionType
    {
        [EnumMember(Value = "native")]
        Native,

        /// <summary>
        /// WebView is carried as 'webview', while PromotionKind in the admin tool uses 'web' for
        /// its web member.
        /// </summary>
        [EnumMember(Value = "webview")]
        WebView,

        [EnumMember(Value = "deeplink")]
        Deeplink,

        [EnumMember(Value = "clipboard")]
        Clipboard,

        [EnumMember(Value = "close")]
        Close
    }
}
