/*
 * Generic analytics sink taking screen names, bare event names, or event names with string
 * key-value parameters.
 */
using System.Collections.Generic;

namespace Lanmerio.Common.Analytics
{
	/// <summary>
	/// Сервис аналитики.
	/// </summary>
	public interface IAnalyticsService
	{
		void TrackScreen(string screenName);
		void TrackEvent(string eventName);
		void TrackEvent(string eventName, IDictionary<string, string> parameters);
	}
}
