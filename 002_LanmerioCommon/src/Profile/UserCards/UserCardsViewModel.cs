/*
 * Drives the saved bank cards screen. It loads cards from IUserCardsService on start and on each
 * resume, maps them into item view models and switches State between InProgress, Error, Empty and
 * Default. Deleting takes two steps: DeleteCardClick only emits the card on DeleteCardAskCommand,
 * and DeleteCardApprove is what calls the service, after which the list is reloaded. Load failures
 * put translated text into ErrorMessage and ErrorHint, while delete failures show a snackbar.
 */
using System.Reactive;
using System.Reactive.Subjects;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Navigation;

namespace Lanmerio.Common.Profile.UserCards;

[RequiresAuthorization]
public class UserCardsViewModel : ScreenViewModel
{
    private readonly IUserCardsService _userCardsService;
    private readonly DefaultErrorTranslator _errorTranslator;
    private readonly IInfoMessageService _infoMessageService;
    /// <summary>
    /// Exposed without Debounce, unlike the add subject, so every delete click reaches subscribers.
    /// </summary>
    private readonly Subject<CardItemViewModel> _onDeleteCard = new();
    private readonly Subject<Unit> _onAddCard = new();

    private VisualState _state = VisualState.Default;
    private ObservableRangeCollection<CardItemViewModel> _cards = new();
    private string _screenTitle = "Мои карты";
    private string _emptyMessage = "У вас нет сохраненных\nбанковских карт";
    private string _emptyHint = "";
    private string _errorMessage = "";
    private string _errorHint = "";
    private string _errorActionButtonText = "Повторить";
    private string _addCardButtonText = "Добавить карту";
    
    private string _removeCardDialogTitle = "";
    private string _removeCardDialogMessage = "Вы уверены, что хотите удалить карту?";
    private string _removeCardDialogAccept = "Да";
    private string _removeCardDialogCancel = "Отмена";

    public UserCardsViewModel(
        IUserCardsService userCardsService,
        DefaultErrorTranslator defaultErrorTranslator,
        IInfoMessageService infoMessageService)
    {
        _userCardsService = userCardsService;
        _errorTranslator = defaultErrorTranslator;
        _infoMessageService = infoMessageService;
    }

    /// <summary>
    /// Only LoadCards and DeleteCard change State; the setter is private.
    /// </summary>
    public VisualState State
    {
        get => _state;
        private set => RaiseAndSetIfChanged(ref _state, value);
    }

    public ObservableRangeCollection<CardItemViewModel> Cards
    {
        get => _cards;
        private set => RaiseAndSetIfChanged(ref _cards, value);
    }

    public string ScreenTitle
    {
        get => _screenTitle;
        private set => RaiseAndSetIfChanged(ref _screenTitle, value);
    }

    public string EmptyMessage
    {
        get => _emptyMessage;
        private set => RaiseAndSetIfChanged(ref _emptyMessage, value);
    }

    public string EmptyHint
    {
        get => _emptyHint;
        private set => RaiseAndSetIfChanged(ref _emptyHint, value);
    }

    public string ErrorMessage
    {
        get => _errorMessage;
        private set => RaiseAndSetIfChanged(ref _errorMessage, value);
    }

    public string ErrorHint
    {
        get => _errorHint;
        private set => RaiseAndSetIfChanged(ref _errorHint, value);
    }

    public string ErrorActionButtonText
    {
        get => _errorActionButtonText;
        private set => RaiseAndSetIfChanged(ref _errorActionButtonText, value);
    }

    public string AddCardButtonText
    {
        get => _addCardButtonText;
        private set => RaiseAndSetIfChanged(ref _addCardButtonText, value);
    }
    
    public string RemoveCardDialogTitle
    {
        get => _removeCardDialogTitle;
        private set => RaiseAndSetIfChanged(ref _removeCardDialogTitle, value);
    }

    public string RemoveCardDialogMessage
    {
        get => _removeCardDialogMessage;
        private set => RaiseAndSetIfChanged(ref _removeCardDialogMessage, value);
    }

    public string RemoveCardDialogAccept
    {
        get => _removeCardDialogAccept;
        private set => RaiseAndSetIfChanged(ref _removeCardDialogAccept, value);
    }

    public string RemoveCardDialogCancel
    {
        get => _removeCardDialogCancel;
        private set => RaiseAndSetIfChanged(ref _removeCardDialogCancel, value);
    }

    public IObservable<CardItemViewModel> DeleteCardAskCommand => _onDeleteCard;
    
    public IObservable<Unit> AddCardCommand => _onAddCard.Debounce();

    /// <summary>
    /// Cards are requested only after the base start has completed.
    /// </summary>
    public override async Task Start()
    {
        await base.Start();
        await LoadCards();
    }

    public async Task LoadCards()
    {
        // Set before the await so a loading state is shown while the request runs.
        State = VisualState.InProgress;

        var result = await _userCardsService.GetCards();
        if (result.IsFailure)
        {
            // Cleared on failure so cards from an earlier load are not left behind the error
            // state.
            Cards.Clear();
            State = VisualState.Error;
            // Translate yields a title and subtitle pair, used as the message and hint.
            var (title, subTitle) = _errorTranslator.Translate(result.Error);
            ErrorMessage = title;
            ErrorHint = subTitle;
            return;
        }
        
        SetCards(result.Value);
        
        // Read after SetCards has filtered, so a user whose only cards are ACAP or ACGC gets the
        // Empty state.
        if (Cards.Count == 0)
        {
            State = VisualState.Empty;
            return;
        }

        State = VisualState.Default;
    }

    public override async Task OnResumed()
    {
        await base.OnResumed();
        
        // The screen event is logged on every resume, before the reload.
        AppAnalytics.Firebase.Screen("auth_my_cards");
        
        await LoadCards();
    }

    public void AddCardClick()
    {
        AppAnalytics.Firebase.ButtonClick("auth_my_cards_tap_on_add_card");

        _onAddCard.OnNext(Unit.Default);
    }

    public void DeleteCardClick(CardItemViewModel card)
    {
        AppAnalytics.Firebase.ButtonClick("auth_my_cards_delete_card");

        _onDeleteCard.OnNext(card);
    }

    public void DeleteCardApprove(CardItemViewModel card)
    {
        // Not awaited; SafeFireAndForget keeps exceptions from DeleteCard from reaching the
        // caller.
        DeleteCard(card.Id).SafeFireAndForget();
    }

    /// <summary>
    /// On failure a snackbar is shown and State returns to what it was before the delete; on success
    /// the list is reloaded rather than edited locally.
    /// </summary>
    private async Task DeleteCard(int id)
    {
        var previousState = State;
        State = VisualState.InProgress;
        
        var result = await _userCardsService.RemoveCard(id);
        if (result.IsFailure)
        {
            _infoMessageService.ShowSnackbar("Произошла ошибка во время удаления карты.", SnackbarImage.Error);
            State = previousState;
            return;
        }
        
        // LoadCards sets State itself, so this path needs no restore of previousState.
        await LoadCards();
    }

    private void SetCards(List<CardModel> cards)
    {
        // Cards with the ACAP or ACGC scheme are dropped; the rest keep the order the service
        // returned.
        var cardsItems = cards
            .Where(x => x.Scheme != CardSchemeType.ACAP)
            .Where(x => x.Scheme != CardSchemeType.ACGC)
            .Select(x => new CardItemViewModel(x));

        // ReplaceRange swaps the contents of the existing collection instead of assigning Cards,
        // so bindings keep the same instance.
        Cards.ReplaceRange(cardsItems);
    }
}
