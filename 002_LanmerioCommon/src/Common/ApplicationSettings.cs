/*
 * Stores whether the location dialog was shown in MAUI Preferences, under the property's own name
 * as the key. The value survives restarts, and an unset key reads as false.
 */
using Microsoft.Maui.Storage;

namespace Lanmerio.Common.Common
{
	public class ApplicationSettings : IApplicationSettings
	{
		public bool IsLocationDialogShown
		{
			get => Preferences.Get(nameof(IsLocationDialogShown), false);
			set => Preferences.Set(nameof(IsLocationDialogShown), value);
		}
	}
}
