using Lanmerio.Common.Feedback;

namespace Lanmerio.Common.Base
{
    /// <summary>
    /// Dialog shown when the account is blocked: it tells the user to call the contact centre,
    /// whose phone comes from the feedback contacts.
    /// </summary>
    public class BlockedAccountViewModel : ScreenViewModel
    {
        private readonly IFeedbackContactsProvider _feedbackContactsProvider;

        public BlockedAccountViewModel(IFeedbackContactsProvider feedbackContactsProvider)
        {
            _feedbackContactsProvider = feedbackContactsProvider;
        }

        protected override string ScreenName => "blocked_account";

        public string Title => "Аккаунт заблокирован";

        public string DescriptionString => "Ваш аккаунт заблокирован. Чтобы узнать подробности, обратитесь в контактный центр";

        public string ContactWithUsString => "Связаться с нами";

        public string PhoneString => _feedbackContactsProvider.Phone;

        public string FreeString => "Звонок бесплатный";

        public string GoHomeButtonTitle => "На главную";
    }
}
