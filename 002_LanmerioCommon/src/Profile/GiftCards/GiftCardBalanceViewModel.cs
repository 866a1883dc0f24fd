/*
 * Drives a gift card balance check screen, where the user enters a card number and PIN, and after
 * validation one service call returns the card's expiry date and balance or an error. The retry
 * and request commands both run RequestCard, which uses State as the flag that tells it whether
 * validation passed. Service failures are sorted first by HTTP status code and then by the card
 * error code, and each outcome fills one group of bindable properties: the field errors, the Error
 * state fields or the CardError state fields. The Show* commands are triggered so the view can
 * react to each outcome.
 */
using System.Reactive;
using System.Reactive.Linq;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.DynamicFeedback;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile.GiftCards.Errors;
using Lanmerio.Common.Profile.GiftCards.Infrastructure;

namespace Lanmerio.Common.Profile.GiftCards;

public class GiftCardBalanceViewModel : ScreenViewModel
{
    /// <summary>
    /// Its GiftCardData call is the one network request this screen makes.
    /// </summary>
    private readonly GiftCardsService _service;
    private readonly IErrorTranslator _errorTranslator;

    /// <summary>
    /// Digits only, after RequestCard strips the spaces; this matches the 4+4+4+4+3 digit groups of
    /// CardNumberMask below.
    /// </summary>
    public readonly int CardNumberLength = 19;
    public readonly int CardPinLength = 4;
    /// <summary>
    /// Inserts a space after each group, so a full entry is 23 characters, for example "1234 5678
    /// 9012 3456 789"; RequestCard removes the spaces before checking the length.
    /// </summary>
    public readonly string CardNumberMask = "[0000] [0000] [0000] [0000] [000]";

    /// <summary>
    /// Each property setter in this class returns early on an equal value, so the view gets a
    /// change notification only on a real change.
    /// </summary>
    private UICommand _retryCommand = new();
    public UICommand RetryCommand
    {
        get => _retryCommand;
        private set
        {
            if (Equals(_retryCommand, value)) return;
            _retryCommand = value;
            RaisePropertyChanged();
        }
    }

    private UICommand _requestCardCommand = new();
    public UICommand RequestCardCommand
    {
        get => _requestCardCommand;
        private set
        {
            if (Equals(_requestCardCommand, value)) return;
            _requestCardCommand = value;
            RaisePropertyChanged();
        }
    }

    private UICommand _closeCommand = new();
    public UICommand CloseCommand
    {
        get => _closeCommand;
        private set
        {
            if (Equals(_closeCommand, value)) return;
            _closeCommand = value;
            RaisePropertyChanged();
        }
    }

    private UICommand _showCardDataCommand= new();
    public UICommand ShowCardDataCommand
    {
        get => _showCardDataCommand;
        private set
        {
            if (Equals(_showCardDataCommand, value)) return;
            _showCardDataCommand = value;
            RaisePropertyChanged();
        }
    }

    private UICommand _showCardBalanceCommand = new();
    public UICommand ShowCardBalanceCommand
    {
        get => _showCardBalanceCommand;
        private set
        {
            if (Equals(_showCardBalanceCommand, value)) return;
            _showCardBalanceCommand = value;
            RaisePropertyChanged();
        }
    }

    private UICommand _showFeedbackCommand = new();
    public UICommand ShowFeedbackCommand
    {
        get => _showFeedbackCommand;
        private set
        {
            if (Equals(_showFeedbackCommand, value)) return;
            _showFeedbackCommand = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Starts with the WithTopicAndCategory feedback parameter, so opening feedback without a
    /// parameter of its own uses that state.
    /// </summary>
    private UICommand<DynamicFeedbackViewModel.Parameter> _openFeedbackCommand = new(
        new DynamicFeedbackViewModel.Parameter(FeedbackState.WithTopicAndCategory));
    public UICommand<DynamicFeedbackViewModel.Parameter> OpenFeedbackCommand
    {
        get => _openFeedbackCommand;
        private set
        {
            if (Equals(_openFeedbackCommand, value)) return;
            _openFeedbackCommand = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// InProgress lasts only while RequestCard validates and awaits the service. Error uses
    /// ErrorMessage and RetryButtonVisible, and CardError uses CardErrorTitle and CardErrorMessage.
    /// </summary>
    public enum VisualState
    {
        Default,
        InProgress,
        Error,
        CardError
    }

    private VisualState _state;
    public VisualState State
    {
        get => _state;
        private set
        {
            if (_state == value) return;
            _state = value;
            RaisePropertyChanged();
        }
    }

    private string _errorMessage = string.Empty;
    public string ErrorMessage
    {
        get => _errorMessage;
        private set
        {
            if (string.Equals(_errorMessage, value,StringComparison.InvariantCulture)) return;
            _errorMessage = value;
            RaisePropertyChanged();
        }
    }

    private bool _retryButtonVisible;
    public bool RetryButtonVisible
    {
        get => _retryButtonVisible;
        private set
        {
            if (_retryButtonVisible == value) return;
            _retryButtonVisible = value;
            RaisePropertyChanged();
        }
    }

    private string _cardErrorTitle = string.Empty;
    public string CardErrorTitle
    {
        get => _cardErrorTitle;
        private set
        {
            if (string.Equals(_cardErrorTitle, value,StringComparison.InvariantCulture)) return;
            _cardErrorTitle = value;
            RaisePropertyChanged();
        }
    }

    private string _cardErrorMessage = string.Empty;
    public string CardErrorMessage
    {
        get => _cardErrorMessage;
        private set
        {
            if (string.Equals(_cardErrorMessage, value,StringComparison.InvariantCulture)) return;
            _cardErrorMessage = value;
            RaisePropertyChanged();
        }
    }

    private string _title = string.Empty;
    /// <summary>
    /// Заголовок
    /// </summary>
    public string Title
    {
        get => _title;
        set
        {
            if (string.Equals(_title, value,StringComparison.InvariantCulture)) return;
            _title = value;
            RaisePropertyChanged();
        }
    }

    public string CardNumberPlaceholder => "Номер карты";

    private string _cardNumberText = "";
    /// <summary>
    /// Текст в поле введения номера карты
    /// </summary>
    public string CardNumberText
    {
        get => _cardNumberText;
        set
        {
            if (string.Equals(_cardNumberText,value,StringComparison.InvariantCulture)) return;
            _cardNumberText = value;
            RaisePropertyChanged();
        }
    }

    private string _cardNumberError = "";
    /// <summary>
    /// Сообщение об ошибке номера карты
    /// </summary>
    public string CardNumberError
    {
        get => _cardNumberError;
        private set
        {
            if (string.Equals(_cardNumberError, value, StringComparison.InvariantCulture)) return;
            _cardNumberError = value;
            RaisePropertyChanged();
        }
    }

    public string CardPINPlaceholder => "ПИН-код";

    private string _cardPINText = "";
    /// <summary>
    /// Текст в поле введения ПИН-кода карты
    /// </summary>
    public string CardPINText
    {
        get => _cardPINText;
        set
        {
            if (string.Equals(_cardPINText,value,StringComparison.InvariantCulture)) return;
            _cardPINText = value;
            RaisePropertyChanged();
        }
    }

    private string _cardPINError = "";
    /// <summary>
    /// Сообщение об ошибке ПИН-кода карты
    /// </summary>
    public string CardPINError
    {
        get => _cardPINError;
        private set
        {
            if (string.Equals(_cardPINError, value, StringComparison.InvariantCulture)) return;
            _cardPINError = value;
            RaisePropertyChanged();
        }
    }

    public string CheckButtonText => "Проверить баланс";

    /// <summary>
    /// Заголовок блока срока действия карты
    /// </summary>
    public string CardExpireTimeTitle => "Срок действия";

    private string _cardExpireTimeText = "";
    /// <summary>
    /// Срок действия карты
    /// </summary>
    public string CardExpireTimeText
    {
        get => _cardExpireTimeText;
        private set
        {
            if (string.Equals(_cardExpireTimeText, value, StringComparison.InvariantCulture)) return;
            _cardExpireTimeText = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Заголовок блока баланса карты
    /// </summary>
    public string CardBalanceTitle => "Остаток на карте";

    private string _cardBalanceText = "";
    /// <summary>
    /// Баланс карты
    /// </summary>
    public string CardBalanceText
    {
        get => _cardBalanceText;
        private set
        {
            if (string.Equals(_cardBalanceText, value, StringComparison.InvariantCulture)) return;
            _cardBalanceText = value;
            RaisePropertyChanged();
        }
    }

    public string OkButtonText => "Понятно";

    public string FeedbackButtonText => "Написать в поддержку";

    public string iOSKeyboardNextButtonText => "Далее";

    public string iOSKeyboardDoneButtonText => "Готово";

    public string RetryButtonText => "Повторить";

    public override Task Start()
    {
        // The title is set before the base start logic runs.
        Title = "Введите данные карты";
        return base.Start();
    }

    public GiftCardBalanceViewModel(
        GiftCardsService service,
        DefaultErrorTranslator errorTranslator)
    {
        _service = service;
        _errorTranslator = errorTranslator;

        // Request and retry share RequestCard, so both repeat the full validation with the current
        // field values; the subscriptions are tied to CloseDisposable.
        RequestCardCommand.PerformDebouncingTask(_ => RequestCard())
            .Subscribe()
            .AddTo(CloseDisposable);

        RetryCommand.PerformDebouncingTask(_ => RequestCard())
            .Subscribe()
            .AddTo(CloseDisposable);
    }

    /// <summary>
    /// Validates both fields, then calls the service and maps its result onto the bindable
    /// properties.
    /// </summary>
    private async Task RequestCard()
    {
        // Set first so that either validation branch can lower it to Default; the check below
        // reads any state other than InProgress as failed validation.
        State = VisualState.InProgress;

        var cardNumber = CardNumberText.Replace(" ", "");

        // "1234 5678 9012 3456 789" becomes 19 digits and passes; "1234 5678" becomes 8 digits and
        // fails. Either outcome clears or sets the error so that a stale message goes away.
        if (string.IsNullOrWhiteSpace(cardNumber) || cardNumber.Length != CardNumberLength)
        {
            CardNumberError = "Данные введены неверно. Пожалуйста, повторите попытку.";
            State = VisualState.Default;
        }
        else
        {
            CardNumberError = string.Empty;
        }

        // The PIN is checked even when the card number failed, so both fields can show their
        // errors at once. A PIN of four spaces gets the "enter the PIN" message because the
        // whitespace test runs before the length test.
        if (string.IsNullOrWhiteSpace(CardPINText))
        {
            CardPINError = "Пожалуйста, введите пин-код подарочной карты. Продолжение без введенного пин-кода невозможно.";
            State = VisualState.Default;
        }
        else if (CardPINText.Length != CardPinLength)
        {
            CardPINError = "Данные введены неверно. Пожалуйста, повторите попытку.";
            State = VisualState.Default;
        }
        else
        {
            CardPINError = string.Empty;
        }


        // Validation failed: the service is never called, and the feedback prompt is still
        // triggered.
        if (State != VisualState.InProgress)
        {
            ShowFeedbackCommand.Trigger();
            return;
        }

        var giftCardDataResult = await _service.GiftCardData(cardNumber,CardPINText);

        if (giftCardDataResult.IsFailure)
        {
            // The status codes are tested before the ErrorCode switch, so a 401, 500 or 400 wins
            // over any error code on the same error. Only 401 and 400 lead to the Error state with
            // a retry button.
            if (giftCardDataResult.Error is GiftCardError giftCardError)
            {
                if ((int)giftCardError.StatusCode == 401)
                {
                    State = VisualState.Error;
                    ErrorMessage = "Произошла ошибка, попробуйте еще раз";
                    RetryButtonVisible = true;
                    return;
                }

                if ((int)giftCardError.StatusCode == 500)
                {
                    State = VisualState.CardError;
                    CardErrorTitle = "Сервис недоступен";
                    // The server message is used when present, and the fixed text only when it is
                    // null.
                    CardErrorMessage = giftCardError.Message ?? "Покупка и проверка баланса подарочной карты невозможны. Сервис скоро будет восстановлен.";
                    return;
                }

                if ((int)giftCardError.StatusCode == 400)
                {
                    State = VisualState.Error;
                    ErrorMessage = giftCardError.Message ?? "Покупка и проверка баланса подарочной карты невозможны. Сервис скоро будет восстановлен.";
                    RetryButtonVisible = true;
                    return;
                }

                // Reached only for status codes other than 401, 500 and 400. Codes 4 and 6–9 lead
                // to the CardError screen with different titles, code 5 marks the card number
                // field, code 10 is shown as a zero balance, and codes 11 and 12 lead to the Error
                // state.
                switch (giftCardError.ErrorCode)
                {
                    case 4:
                        CardErrorTitle = "Сервис недоступен";
                        State = VisualState.CardError;
                        CardErrorMessage = giftCardError.Message ?? giftCardError.ErrorText;
                        return;
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                        CardErrorTitle = "Ошибка!";
                        State = VisualState.CardError;
                        CardErrorMessage = giftCardError.Message ?? giftCardError.ErrorText;
                        return;
                    case 5:
                        State = VisualState.Default;
                        // The PIN error is cleared, so only the card number field is marked.
                        CardNumberError = giftCardError.Message ?? giftCardError.ErrorText;
                        CardPINError = string.Empty;
                        return;
                    case 10:
                        State = VisualState.Default;
                        // Code 10 is not shown as an error. The balance panel appears with a fixed
                        // zero amount and no expiry text is set, so CardExpireTimeText keeps
                        // whatever it held before.
                        CardBalanceText = "0 ₽";
                        ShowCardBalanceCommand.Trigger();
                        ShowFeedbackCommand.Trigger();
                        return;
                    case 11:
                    case 12:
                        State = VisualState.Error;
                        ErrorMessage = giftCardError.Message ?? giftCardError.ErrorText;
                        // Both codes show the message, but only 12 offers a retry button.
                        RetryButtonVisible = giftCardError.ErrorCode == 12;
                        return;
                }
            }

            // Fallback for errors that are not a GiftCardError, and for a GiftCardError whose
            // status and code match no branch above.
            CardErrorTitle = "Сервис недоступен";
            State = VisualState.CardError;
            CardErrorMessage = "Небольшие технические проблемы,\nпопробуйте обновить экран.";
        }
        else
        {
            // Two-digit day, month and year follow the word "До". The amount uses two decimals
            // with the current culture's separator, so 1500 becomes "1500.00 ₽" or "1500,00 ₽".
            CardExpireTimeText = $"До {giftCardDataResult.Value.ExpiryDate:dd.MM.yy}";
            CardBalanceText = $"{giftCardDataResult.Value.Amount:F2} ₽";
            ShowCardDataCommand.Trigger();
            ShowFeedbackCommand.Trigger();
            // The state is lowered only after the display triggers have fired, so InProgress lasts
            // through them.
            State = VisualState.Default;
        }
    }
}
