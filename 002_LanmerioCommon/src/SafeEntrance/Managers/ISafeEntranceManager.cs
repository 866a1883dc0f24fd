/*
 * Coordinates PIN and biometric entry: creating and checking a PIN, enrolling in and using
 * biometry, and recording background and foreground transitions used to decide whether the PIN
 * screen should show. It raises property-change notifications, and NumberOfPinCodeReEnters is its
 * only settable property.
 */
using Lanmerio.Common.SafeEntrance.Enums;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Lanmerio.Common.SafeEntrance.Managers;

public interface ISafeEntranceManager : INotifyPropertyChanged
{
    int NumberOfPinCodeReEnters { get; set; }

    bool IsPinCodeCreated { get; }

    bool IsBiometryCreated { get; }

    bool IsBiometryEnabledOnDevice { get; }

    bool PermissionDenied { get; }

    Task CreatePinCodeAsync(string pinCode);

    Task CreateBiometryAsync();

    Task<bool> ValidateEnteredPinCodeAsync(string pinCode);

    bool CanEnterWithBiometry();

    Task<bool> ProcceedWithBiometryAsync();

    Task ForgotPinCodeAsync();

    bool ShouldShowEnterPinCode();

    void MarkForegroundTransitionForSafeEntrance();

    void MarkBackgroundTransitionForSafeEntrance();

    void RemovePinCode();

    void RemoveBiometry();

    BiometryTypes GetCurrentDeviceBiometryType();

    void MarkAuthIsNeeded();
    bool GetAuthIsNeededAndReset();
}
