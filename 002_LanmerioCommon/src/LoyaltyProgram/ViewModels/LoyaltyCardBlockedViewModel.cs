using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Feedback;
using Lanmerio.Common.PersonalCabinet.Authorization;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels;

/// <summary>
/// Notice shown at sign-in when the card is blocked; the support phone in the message is
/// shown in bold.
/// </summary>
public class LoyaltyCardBlockedViewModel : ScreenViewModel
{
    private readonly IFeedbackContactsProvider _feedbackContactsProvider;

    public LoyaltyCardBlockedViewModel(IFeedbackContactsProvider feedbackContactsProvider)
    {
        _feedbackContactsProvider = feedbackContactsProvider;
    }

    protected override string ScreenName => "loyalty_card_blocked";

    public UICommand<AuthOrRegisterViewModel.Parameter> CloseCommand { get; } = new();

    public string CloseString => "Закрыть";

    public string Title => "Карта заблокирована";

    public string Message => string.IsNullOrEmpty(Phone)
        ? "Ваша карта заблокирована. Чтобы узнать подробности, обратитесь в контактный центр"
        : $"Ваша карта заблокирована. Чтобы узнать подробности, обратитесь в контактный центр по телефону {Phone}";

    /// <summary>
    /// Start and length of the phone number inside Message; (0, 0) when there is no phone.
    /// </summary>
    public (int start, int length) BoldMessageStartEnd => string.IsNullOrEmpty(Phone)
        ? (0, 0)
        : (Message.Length - Phone.Length, Phone.Length);

    private string Phone => _feedbackContactsProvider.Phone;

    public void OnClose()
    {
        CloseCommand.Trigger(new AuthOrRegisterViewModel.Parameter(AuthOrRegisterViewModel.VisualState.Default));
    }
}
