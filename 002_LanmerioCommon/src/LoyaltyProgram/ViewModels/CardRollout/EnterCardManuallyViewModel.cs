/*
 * Holds the manual card-number entry screen. Start arms a three-second timer that calls Dismiss,
 * and the first OnCardNumberChanged call cancels it. CardNumber keeps input only when it is
 * exactly 13 characters long. Dismiss emits on DismissCommand, which is passed through
 * Debounce(300).
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.CardRollout;

public class EnterCardManuallyViewModel : ScreenViewModel
{
    private readonly Subject<Unit> _dismissSubject = new Subject<Unit>();

    public string Title => "Ручной ввод";

    public string Description => "Введите номер карты с лицевой стороны вручную";

    public string InputHint => "Номер карты";

    public string Hint => "Номер карты должен содержать 13 цифр";

    public IObservable<Unit> DismissCommand => _dismissSubject
        .Debounce(300);

    private string _cardNumber = string.Empty;

    public string CardNumber
    {
        get => _cardNumber;
        private set
        {
            if (string.Equals(_cardNumber, value, StringComparison.Ordinal))
                return;

            _cardNumber = value;
            RaisePropertyChanged(nameof(CardNumber));
        }
    }

    private bool _okButtonEnabled;

    public bool OkButtonEnabled
    {
        get => _okButtonEnabled;
        private set
        {
            if (_okButtonEnabled == value)
                return;
            _okButtonEnabled = value;
            RaisePropertyChanged(nameof(OkButtonEnabled));
        }
    }

    /// <summary>
    /// Subscription for the auto-dismiss timer. It is null until Start runs, so a text change
    /// before Start disposes nothing.
    /// </summary>
    private IDisposable? _disposable;

    public override async Task Start()
    {
        await base.Start();

        // The subscription is also registered with CloseDisposable, which ends it together with
        // the screen's other disposables.
        _disposable = Observable.Timer(TimeSpan.FromSeconds(3))
            .Subscribe(_ => Dismiss())
            .AddTo(CloseDisposable);
    }

    public void OnCardNumberChanged(string cardNumber)
    {
        // Any text change stops the pending auto-dismiss. Later calls dispose the same
        // subscription again.
        _disposable?.Dispose();

        // Only a 13-character value is stored. Any other input clears CardNumber.
        if (!string.IsNullOrWhiteSpace(cardNumber) && cardNumber.Length == 13)
        {
            CardNumber = cardNumber;
        }
        else
        {
            CardNumber = string.Empty;
        }
    }

    public async Task OkClicked()
    {
    }

    public void Clear()
    {
        CardNumber = string.Empty;
    }

    public void Dismiss()
    {
        _dismissSubject.OnNext(Unit.Default);
    }

    private async Task DismissAfterDelay()
    {
        await Task.Delay(1000);
        _dismissSubject.OnNext(Unit.Default);
    }
}
