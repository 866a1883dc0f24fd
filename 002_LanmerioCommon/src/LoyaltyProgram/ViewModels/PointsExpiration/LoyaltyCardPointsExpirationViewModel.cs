/*
 * Drives the points-expiration screen: it loads the card balance and the expiration feed together,
 * and exposes a VisualState, error texts and fixed Russian labels for the view. Start runs
 * LoadData once, after the base start. Retry pushes a signal into a subject that the constructor
 * routes through PerformDebouncingTask into LoadData. LoadData starts in InProgress and ends in
 * Error, Empty or Default, depending on the history result.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels.Abstract;
using Lanmerio.Common.LoyaltyProgram.ViewModels.NewLoyaltyCard;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsExpiration.DataProviders;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.PointsExpiration;

public class LoyaltyCardPointsExpirationViewModel : FeedViewModel<FeedItemViewModel>
{
    private readonly ILoyaltyExpirationPointsDataProvider _expirationPointsDataProvider;
    private readonly IErrorTranslator _errorTranslator;
    private readonly Subject<Unit> _onRetry = new();
    private VisualState _state = VisualState.InProgress;
    private string _errorTitle = "";
    private string _errorDescription = "";

    public LoyaltyCardPointsExpirationViewModel(
        ILoyaltyExpirationPointsDataProvider expirationPointsDataProvider,
        NewLoyaltyBalanceItemViewModel newLoyaltyCardBalanceItemViewModel,
        DefaultErrorTranslator defaultErrorTranslator)
    {
        _expirationPointsDataProvider = expirationPointsDataProvider;
        _errorTranslator = defaultErrorTranslator;
        NewLoyaltyCardBalanceItemViewModel = newLoyaltyCardBalanceItemViewModel;

        // Each Retry signal reaches LoadData through PerformDebouncingTask. The subscription is
        // added to CloseDisposable, so it ends when that is disposed.
        _onRetry
            .PerformDebouncingTask(LoadData)
            .Subscribe()
            .AddTo(CloseDisposable);
    }

    public VisualState State
    {
        get => _state;
        private set
        {
            // Skips the change notification when the value is unchanged.
            if (_state == value)
                return;

            _state = value;
            RaisePropertyChanged(nameof(State));
        }
    }

    public string EmptyTitle => "Пока вы не накопили ни одного балла ;(";

    public string EmptyDescription => "Пора это исправить — вперед за покупками!";

    public string ErrorTitle
    {
        get => _errorTitle;
        private set
        {
            if (string.Equals(_errorTitle, value, StringComparison.Ordinal))
                return;

            _errorTitle = value;
            RaisePropertyChanged(nameof(ErrorTitle));
        }
    }

    public string ErrorDescription
    {
        get => _errorDescription;
        private set
        {
            if (string.Equals(_errorDescription, value, StringComparison.Ordinal))
                return;

            _errorDescription = value;
            RaisePropertyChanged(nameof(ErrorDescription));
        }
    }

    public string RetryButtonText => "Повторить";

    public string ScreenTitle => "Срок действия баллов";

    public string BasicPointsText => "Базовые баллы";

    public string ExpressPointsText => "Экспресс-баллы";

    public string HintText => "Следите за балансом. Успейте потратить баллы.";

    public NewLoyaltyBalanceItemViewModel NewLoyaltyCardBalanceItemViewModel { get; }

    public override async Task Start()
    {
        await base.Start();

        await LoadData();
    }

    private async Task LoadData()
    {
        State = VisualState.InProgress;

        // Both calls start before either is awaited, so the balance and the history load at the
        // same time. An exception from either one surfaces at the WhenAll await.
        var balanceTask = NewLoyaltyCardBalanceItemViewModel.InitializeAsync(BalanceControlType.Balance);

        var historyTask = _expirationPointsDataProvider.GetHistoryAsync();

        await Task.WhenAll(balanceTask, historyTask);

        // Only the history result decides the final state; the balance task's outcome is not
        // inspected here. On failure the translator supplies the title and description pair, and
        // the item list is left as it was.
        if (historyTask.Result.IsFailure)
        {
            State = VisualState.Error;

            (ErrorTitle, ErrorDescription) = _errorTranslator.Translate(historyTask.Result.Error);

            return;
        }

        if (!historyTask.Result.Value.Any())
        {
            State = VisualState.Empty;

            // Clears items left from an earlier successful load, so the empty state shows no stale
            // rows.
            ItemsCollection.Clear();

            IsDataLoaded = true;
            RaisePropertyChanged(nameof(IsEmpty));

            return;
        }

        // The history sequence is deferred, so it is enumerated again here after the Any check
        // above.
        ItemsCollection.AddRange(historyTask.Result.Value);

        IsDataLoaded = true;
        RaisePropertyChanged(nameof(IsEmpty));

        State = VisualState.Default;
    }

    public void Retry()
    {
        _onRetry.OnNext(Unit.Default);
    }

    /// <summary>
    /// None and Loading are aliases with the same values as Default and InProgress, so comparisons
    /// treat each pair as equal.
    /// </summary>
    public enum VisualState
    {
        Default,
        Error,
        Empty,
        InProgress,
        None = Default,
        Loading = InProgress
    }
}
