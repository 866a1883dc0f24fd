/*
 * Sends screen views, named events and the user id to App Center analytics as an implementation of
 * BaseAnalyticService. The user context goes to the base class, and Initialize runs once in the
 * constructor.
 */
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using MAppCenter = Microsoft.AppCenter.AppCenter;
using MAnalytics = Microsoft.AppCenter.Analytics.Analytics;

namespace Lanmerio.Common.Analytics.AppCenter
{
	public class AppCenterAnalytics : BaseAnalyticService
	{
		public AppCenterAnalytics(IUserContext userContext) : base(userContext)
		{
			Initialize();
		}

		public override void TrackScreen(string screenName)
		{
			// The screen name gets a prefix, so "cart" is logged as the event "open_cart".
			MAnalytics.TrackEvent("open_" + screenName);
		}

		protected override void SetUserId(ProfileModel model)
		{
			// A null profile clears the user id instead of leaving the previous one set.
			MAppCenter.SetUserId(model == null ? null : $"{model.MagentoAccountId}");
		}

		public override void TrackEvent(string eventName)
		{
			MAnalytics.TrackEvent(eventName);
		}

		public override void TrackEvent(string eventName, IDictionary<string, string> parameters)
		{
			MAnalytics.TrackEvent(eventName, parameters);
		}
	}
}
