/*
 * Holds the event-name and screen-name strings used by analytics reporting; AppMetrica reports
 * AuthSuccess after each login. The string value, not the constant's name, is what gets reported,
 * so editing a value renames the event or screen as analytics sees it. Several values differ in
 * wording from their constant names.
 */
namespace Lanmerio.Common.Analytics.YandexAppMetrica;

/// <summary>
/// Only const strings. Values are case-sensitive and sometimes differ from the constant's name; for
/// example, RegistrationAlreadyRegisteredView is registrationStep2ScreenView.
/// </summary>
public class AppMetricaConstants
{
      /// <summary>
      /// Authentication and registration flow events, followed by feedback and cart events.
      /// </summary>
      public const string AuthView = "welcomeScreenView";
      public const string AuthLoginButton = "welcomeScreenButtonAuth";
      public const string AuthPhoneEntered = "authorisationPhone";
      public const string AuthPhoneValidated = "authorisationPhoneVerification";
      public const string AuthSuccess = "authorisationSuccess";
      public const string AuthError = "authorisationError";
      public const string AuthRegisterButton = "welcomeScreenButtonRegistration";
      public const string RegistrationView = "registrationScreenView";
      public const string RegistrationPhoneEnterStart = "registrationScreenPhoneStart";
      public const string RegistrationGetCodeButton = "registrationScreenButtonGetCode";
      public const string RegistrationCloseButton = "registrationScreenButtonClose";
      public const string RegistrationCodeSent = "registrationScreenNieventCodeSent";
      public const string CodeVerificationView = "phoneVerificationScreenView";
      public const string CodeVerificationCodeEnterStart = "phoneVerificationScreenCodeStart";
      public const string CodeVerificationRequestAgainButton = "phoneVerificationScreenButtonRepeatCode";
      public const string CodeVerificationCantLogin = "phoneVerificationScreenButtonHelp";
      public const string CodeVerificationCloseButton = "phoneVerificationScreenButtonClose";
      public const string CodeVerificationError = "phoneVerificationScreenNieventCodeError";
      public const string CantLoginView = "helphelpScreenView";
      public const string CantLoginSendFeedbackButton = "helphelpScreenViewScreenButtonForm";
      public const string CantLoginCloseButton = "helpScreenButtonClose";
      public const string CartError = "cartError";
      public const string FeedbackView = "helpFormScreenView";
      public const string FeedbackAttachFilesButton = "helpFormScreenButtonFileAttach";
      public const string FeedbackSendButton = "helpFormScreenButtonSubmit";
      public const string FeedbackSubmitSuccess = "helpFormScreenNieventSuccess";
      public const string FeedbackSubmitError = "helpFormScreenNieventError";
      public const string FeedbackSuccessView = "helpFormSuccessScreenView";
      public const string FeedbackSuccessGreatButton = "helpFormSuccessScreenButtonGreat";
      public const string RegistrationAlreadyRegisteredView = "registrationStep2ScreenView";
      public const string RegistrationAlreadyRegisteredLoginButton = "registrationStep2ScreenButtonExistingAcc";
      public const string RegistrationNewAccountView = "registrationNewAccScreenView";
      public const string RegistrationNewAccountRegisterButton = "registrationNewAccScreenButtonReg";
      public const string RegistrationNewAccountRegistrationSuccess = "registrationNewAccScreenNieventSuccess";
      public const string RegistrationNewAccountRegistrationError = "registrationNewAccScreenNieventError";
      
      public const string OrdersPayOrderButton = "myordersScreenButtonReturnToPayment";
      public const string OrdersRepeatOrderButton = "myordersScreenButtonRepeatOrder";
      public const string OrdersCancelOrderButton = "myordersScreenButtonCancelOrder";

      public const string OnboardingView = "onboardingView";
      public const string OnboardingActionButton = "onboardingButton";
      public const string OnboardingSkipButton = "onboardingSkip";

      public const string PromotionView = "promoView";
      /// <summary>
      /// Same value as the event name SeasonOfferClick writes, so both report under one name.
      /// </summary>
      public const string PromotionClick = "promoClick";

      /// <summary>
      /// Screen names for reporting, kept separate from the event names above.
      /// </summary>
      public class ScreenNames
      {
            public const string Main = "Main";
            public const string Catalog = "Catalog_";
            /// <summary>
            /// Collections and ProductsCollections hold the identical string, so screens using
            /// either are reported under the same name.
            /// </summary>
            public const string Collections = "Сollections_";
            public const string ProductCard = "Item_";
            public const string Cart = "Cart";
            /// <summary>
            /// Equal to the event name AppMetrica uses for empty-cart rows.
            /// </summary>
            public const string EmptyCart = "emptyCartScreen";
            public const string ProductsCollections = "Сollections_";
            public const string Checkout = "Checkout";
            public const string ThankYou = "ThankYou";
            public const string Favourite = "Favourite";
            /// <summary>
            /// Equal to the fallback from value OpenQrTapped writes for unknown sources.
            /// </summary>
            public const string SplashNoConnection = "noConnection";
            public const string ErrorFullscreen = "ErrorFullscreen";
            public const string Loyalty = "Loyalty";
            public const string MyOffers = "loyalty_all_offers";
            public const string Search = "Searchlist";

            public const string RecommendationsShowAll = "RecommendationsShowAll";
            public const string WaitList = "WaitList";
      }
}
