/*
 * Two-pass PIN creation. Start removes any stored PIN. The first four digits are kept in
 * _tepmPinCode while the keypad resets for re-entry. A matching second entry makes the manager
 * store the PIN, creates biometry if it does not exist yet, and then closes the screen. On a
 * mismatch all slots show Error for one second, and then the flow goes back to the first pass.
 */
using Lanmerio.Common.Extensions;
using Lanmerio.Common.SafeEntrance.Managers;

namespace Lanmerio.Common.SafeEntrance.ViewModels;

public class CreateBiometryViewModel : BaseBiometryViewModel
{
    private readonly ISafeEntranceManager _safeEntranceManager;
    private bool isReEnterPinCode;
    /// <summary>
    /// Holds the first-pass PIN between the two entries and is empty at any other time.
    /// </summary>
    private string _tepmPinCode = string.Empty;

    public CreateBiometryViewModel(ISafeEntranceManager safeEntranceManager)
    {
        _safeEntranceManager = safeEntranceManager;
    }

    public bool IsReEnterPinCode
    {
        get => isReEnterPinCode;
        set
        {
            if (isReEnterPinCode == value)
            {
                return;
            }

            isReEnterPinCode = value;
            RaisePropertyChanged(nameof(Subtitle));
            RaisePropertyChanged(nameof(Description));
            RaisePropertyChanged();
        }
    }

    public override string Title => "Создание PIN-кода";
    public override string Subtitle => IsReEnterPinCode ? "Введите PIN-код еще раз" : "Придумайте PIN-код для входа в приложение \nи защиты ваших данных";
    public override string Description => IsReEnterPinCode ? "Запомните код и используйте его \nдля дальнейшего входа в приложение" : "Запомните код \nи не сообщайте его никому";
    public override string EnteredWrongPinCode => "PIN-код не совпадает";
    public string ReEnterPinCodeText => "Введите PIN-код еще раз.";
    public string CloseString => "Закрыть";

    // Reports each change of IsWrongPinCodeEntered, so the screen can show or hide the error.
    public IObservable<bool> OnWrongPinCode => this.OnPropertyChanges(x => x.IsWrongPinCodeEntered);

    public override Task Start()
    {
        _safeEntranceManager.RemovePinCode();
        return Task.FromResult(true);
    }

    protected override async Task ProcceedWithEnteredPinCodeAsync(string pinCode)
    {
        if (IsReEnterPinCode)
        {
            if (pinCode == _tepmPinCode)
            {
                // Nothing has cleared EnteredPinCode since the fourth digit, so here it still
                // equals pinCode.
                await _safeEntranceManager.CreatePinCodeAsync(EnteredPinCode);
                if (!_safeEntranceManager.IsBiometryCreated)
                {
                    await _safeEntranceManager.CreateBiometryAsync();
                }
                Close();
            }
            else
            {
                await WrongPinCodeEntered();
            }
            // The temp value is cleared after a match or a mismatch alike, so the next attempt
            // starts from an empty first-pass value.
            _tepmPinCode = string.Empty;
        }
        else
        {
            // The IsReEnterPinCode setter already raises Subtitle and Description. Init empties
            // the list in place, which is why CodeStates is raised explicitly.
            IsReEnterPinCode = true;
            Init();
            RaisePropertyChanged(nameof(CodeStates));
            RaisePropertyChanged(nameof(Subtitle));
            RaisePropertyChanged(nameof(Description));

            _tepmPinCode = pinCode;
        }
    }

    protected override async Task WrongPinCodeEntered()
    {
        await base.WrongPinCodeEntered();

        // IsWrongPinCodeEntered has just been set by the base call, so on the re-entry pass the
        // Error slots stay visible for 1000 ms. After that the flags and keypad reset to the first
        // pass.
        if (IsReEnterPinCode && IsWrongPinCodeEntered)
        {
            await Task.Delay(1000);
            IsWrongPinCodeEntered = false;
            IsReEnterPinCode = false;
            Init();
            RaisePropertyChanged(nameof(IsWrongPinCodeEntered));
            RaisePropertyChanged(nameof(CodeStates));
        }
    }
}
