/*
 * Unlock screen. The typed PIN is checked by the manager. Biometry is tried once automatically on
 * the first resume, and again whenever OnShowBiometricLoginClick is called; any success closes the
 * screen. A wrong PIN shows an error text built from the manager's attempt count. When validation
 * fails and that count is 3, the screen marks that authorization is needed instead of showing the
 * error.
 */
using System.Threading.Tasks;
using Lanmerio.Common.SafeEntrance.Managers;

namespace Lanmerio.Common.SafeEntrance.ViewModels;

public class EnterBiometryViewModel : BaseBiometryViewModel
{
    private readonly ISafeEntranceManager _safeEntranceManager;
    private bool _runBiometryAtStart = true;

    public EnterBiometryViewModel(ISafeEntranceManager safeEntranceManager)
    {
        _safeEntranceManager = safeEntranceManager;
    }

    public override string Title => "Введите PIN-код";
    public override string Subtitle => "Введите PIN-код для входа в приложение";
    /// <summary>
    /// A count of 1 picks the endings "а" and "а". Any other count picks "о" and "и", so 2 yields
    /// "Осталось 2 попытки".
    /// </summary>
    public override string EnteredWrongPinCode => $"PIN-код введен неверно. \nОстал{(_safeEntranceManager.NumberOfPinCodeReEnters == 1 ? "а" : "о")}сь {_safeEntranceManager.NumberOfPinCodeReEnters} попытк{(_safeEntranceManager.NumberOfPinCodeReEnters == 1 ? "а" : "и")}";
    public string ForgotPinCode => "Забыли код?";
    public bool IsEntranceWithBiometry => _safeEntranceManager.CanEnterWithBiometry();

    public async void OnShowBiometricLoginClick()
    {
        if (await _safeEntranceManager.ProcceedWithBiometryAsync())
        {
            Close();
        }
    }

    public override async Task OnResumed()
    {
        await base.OnResumed();

        if (_runBiometryAtStart && IsEntranceWithBiometry)
        {
            // The flag is cleared before awaiting, so a second resume during the biometric prompt
            // does not start another one.
            _runBiometryAtStart = false;
            if (await _safeEntranceManager.ProcceedWithBiometryAsync())
            {
                Close();
            }
        }
    }

    public async Task ForgotPinCodeClick()
    {
        await _safeEntranceManager.ForgotPinCodeAsync();
        // Authorization is marked as needed only after the manager's forgot-PIN work completes.
        _safeEntranceManager.MarkAuthIsNeeded();
    }

    protected override async Task ProcceedWithEnteredPinCodeAsync(string pinCode)
    {
        var isValidPinCode = await _safeEntranceManager.ValidateEnteredPinCodeAsync(pinCode);
        // This branch returns before the error display, so the keypad is neither cleared nor
        // marked Error in this case.
        if (!isValidPinCode && _safeEntranceManager.NumberOfPinCodeReEnters == 3)
        {
            _safeEntranceManager.MarkAuthIsNeeded();
            return;
        }

        if (isValidPinCode)
        {
            IsWrongPinCodeEntered = false;
            Close();
        }
        else
        {
            await WrongPinCodeEntered();
        }
    }
}
