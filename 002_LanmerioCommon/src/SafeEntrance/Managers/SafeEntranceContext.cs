/*
 * Keeps the safe-entrance state in the MAUI Preferences store under one shared container, so it
 * survives app restarts. Every getter reads straight from storage. Every setter compares the new
 * value with the stored one, writes only on a change, then raises PropertyChanged for that
 * property. The PIN and app-version writes go through the PreferencesEx helper.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Lanmerio.Common.Extensions;
using Microsoft.Maui.Storage;

namespace Lanmerio.Common.SafeEntrance.Managers;

public class SafeEntranceContext : ISafeEntranceContext, INotifyPropertyChanged
{
    /// <summary>
    /// Container name shared by every key below; changing it leaves earlier saved values in the old
    /// container, so the getters fall back to their defaults.
    /// </summary>
    private const string SharedName = "UserContextPreferences";

    /// <summary>
    /// Storage keys come from nameof, so renaming a property also changes the key it reads and
    /// writes.
    /// </summary>
    private string _pinCode => PreferencesEx.Get<string>(nameof(PinCode), SharedName);

    public bool IsPinCodeCreated
    {
        get => Preferences.Get(nameof(IsPinCodeCreated), false, SharedName);
        set
        {
            // Skips both the write and the notification when the stored value already matches;
            // every setter in this class uses the same guard.
            if (IsPinCodeCreated == value) return;
            Preferences.Set(nameof(IsPinCodeCreated), value, SharedName);
            OnPropertyChanged();
        }
    }

    public int ExtraSafeState
    {
        get => Preferences.Get(nameof(ExtraSafeState), 0, SharedName);
        set
        {
            if (ExtraSafeState == value) return;
            Preferences.Set(nameof(ExtraSafeState), value, SharedName);
            OnPropertyChanged();
        }
    }

    public string PinCode
    {
        get => _pinCode;
        set
        {
            // Ordinal comparison, so values differing only by case or culture-equivalent
            // characters are treated as different and are stored.
            if (string.Equals(PinCode, value, StringComparison.Ordinal)) return;
            PreferencesEx.Set<string>(nameof(PinCode), value, SharedName);
            OnPropertyChanged();
        }
    }

    public int CurrentAppVersion
    {
        get => Preferences.Get(nameof(CurrentAppVersion), 0, SharedName);
        set
        {
            if (CurrentAppVersion == value) return;
            PreferencesEx.Set<int>(nameof(CurrentAppVersion), value, SharedName);
            OnPropertyChanged();
        }
    }

    public bool IsUserEnteredForeground
    {
        get => Preferences.Get(nameof(IsUserEnteredForeground), false, SharedName);
        set
        {
            if (IsUserEnteredForeground == value) return;
            Preferences.Set(nameof(IsUserEnteredForeground), value, SharedName);
            OnPropertyChanged();
        }
    }

    public DateTime UserEnteredBackground
    {
        // With nothing stored yet, the default is the current time, so the elapsed time computed
        // from it is close to zero.
        get => Preferences.Get(nameof(UserEnteredBackground), DateTime.Now, SharedName);
        set
        {
            if (DateTime.Equals(UserEnteredBackground, value)) return;
            Preferences.Set(nameof(UserEnteredBackground), value, SharedName);
            OnPropertyChanged();
        }
    }

    public bool IsBiometryCreated
    {
        get => Preferences.Get(nameof(IsBiometryCreated), false, SharedName);
        set
        {
            if (IsBiometryCreated == value) return;
            Preferences.Set(nameof(IsBiometryCreated), value, SharedName);
            OnPropertyChanged();
        }
    }

    public int BiometryType
    {
        get => Preferences.Get(nameof(BiometryType), 0, SharedName);
        set
        {
            if (BiometryType == value) return;
            Preferences.Set(nameof(BiometryType), value, SharedName);
            OnPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName supplies the calling property's name, so setters call this without an
    /// argument.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
