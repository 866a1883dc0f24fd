/*
 * Change-notifying state for PIN and biometric entry; ExtraSafeState and BiometryType are held as
 * ints rather than as their matching enums.
 */
using System;
using System.ComponentModel;

namespace Lanmerio.Common.SafeEntrance.Managers;

public interface ISafeEntranceContext : INotifyPropertyChanged
{
    bool IsPinCodeCreated { get; set; }

    string PinCode { get; set; }
    
    int ExtraSafeState { get; set; }

    int CurrentAppVersion { get; set; }

    bool IsUserEnteredForeground { get; set; }

    DateTime UserEnteredBackground { get; set; }

    bool IsBiometryCreated { get; set; }

    int BiometryType { get; set; }
}
