/*
 * Persists the CartOnline flag in MAUI Preferences under its property name, defaulting to false.
 */
using Microsoft.Maui.Storage;

namespace Lanmerio.Common.Ecom;

public class EcomSettings : IEcomSettings
{
    public bool CartOnline
    {
        get => Preferences.Get(nameof(CartOnline), false);
        set => Preferences.Set(nameof(CartOnline), value);
    }
}
