/*
 * Holds the card-number and CVV input state for attaching a card. When each field's input
 * finishes, the text is trimmed, its length is checked and the result is written into Entity.
 * Empty input counts as valid, so no error shows before the user types.
 */
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.Models;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.Component;

public class AttachCardInfoViewModelComponent
{
    private const int CardNumberValidLenght = 13;
    private const int CardCvcValidLenght = 3;
    private const int StartIndexForValidation = 3;

    public string CardNumberTitle => "Номер карты";

    public bool IsCardNumberEntered => !string.IsNullOrEmpty(CardNumberText);

    public string CardNumberValidationHint => "Номер карты должен содержать 13 цифр";

    public string CardCvcTitle => "CVV-код";

    public bool IsCardCvcEntered => !string.IsNullOrEmpty(CardCvcText);

    public string CardCvcValidationHint => "Код содержит 3 цифры";

    public string CardCvcHintPopupTitle => "CVV-код находится на задней стороне карты и состоит из 3х цифр";

    public LoyaltyCardEntity Entity { get; set; } = new();

    public string CardNumberText { get; set; } = string.Empty;

    public bool IsCardNumberValid { get; private set; } = true;

    public string CardCvcText { get; set; } = string.Empty;

    public bool IsCardCvcValid { get; private set; } = true;

    /// <summary>
    /// Example: "1234 5678 90123" loses its spaces and becomes 13 characters, which is valid.
    /// Entity gets the bare text, while CardNumberText is replaced by its formatted form. Only
    /// length is checked, not whether the characters are digits.
    /// </summary>
    public void OnFinishCardNumberInput()
    {
        var text = CardNumberText.Trim();
        text = text.Replace(" ", string.Empty);
        IsCardNumberValid = text.Length == CardNumberValidLenght || text.Length == 0;

        CardNumberText = text.GetCardNumberFormatted();
        Entity.CardNumber = text;
    }

    public void OnFinishCardCvcInput()
    {
        // Only outer whitespace is trimmed here, unlike the card number, so "1 2" has length 3 and
        // passes.
        var text = CardCvcText.Trim();
        IsCardCvcValid = text.Length == CardCvcValidLenght || text.Length == 0;

        Entity.Cvc = text;
    }
}
