/*
 * Passes the base analytics class's tracking calls on to Firebase Analytics. Events are logged on
 * the instance for the application context, with their parameters copied into an Android Bundle. A
 * screen is logged as a screen_view event carrying a screen_name parameter, and the user id is set
 * from the profile's account number as text.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Lanmerio.Common.Analytics.Firebase;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using FirebaseAnalytics = Firebase.Analytics.FirebaseAnalytics;

namespace Lanmerio.Android.Firebase;

/// <summary>
/// Sends the shop and screen events to Firebase Analytics.
/// </summary>
public class FirebaseAnalyticsService : CoreFirebaseAnalytics
{
    public FirebaseAnalyticsService(IUserContext userContext, global::Lanmerio.Common.Ecom.Cart.Cart cart, IEcomContext ecomContext)
        : base(userContext, cart, ecomContext)
    {
        Initialize();
    }

    /// <summary>
    /// Looked up on every use rather than kept in a field.
    /// </summary>
    private static FirebaseAnalytics Analytics => FirebaseAnalytics.GetInstance(Application.Context);

    public override void TrackEvent(string eventName)
    {
        // A null bundle logs the event with no parameters.
        Analytics.LogEvent(eventName, null);
    }

    public override void TrackEvent(string eventName, IDictionary<string, string> parameters)
    {
        var bundle = new Bundle();
        // Every value here is sent as a string, even one that looks numeric.
        foreach (var (key, value) in parameters)
        {
            bundle.PutString(key, value);
        }

        Analytics.LogEvent(eventName, bundle);
    }

    public override void TrackScreen(string screenName)
    {
        var bundle = new Bundle();
        bundle.PutString("screen_name", screenName);
        Analytics.LogEvent("screen_view", bundle);
    }

    protected override void SetUserId(ProfileModel model)
    {
        // A null profile clears the user id. Interpolation gives the id's text form, so 42 is sent
        // as "42".
        Analytics.SetUserId(model == null ? null : $"{model.MagentoAccountId}");
    }

    protected override void TrackEvent(string eventName, IDictionary<string, object> parameters)
    {
        var bundle = new Bundle();
        foreach (var (key, value) in parameters)
        {
            // Numbers are kept as Firebase numeric values rather than text: an int is widened to
            // long, so 3 is stored as 3L. A null value is skipped, which leaves its key out of the
            // bundle. Any other type, such as bool or an enum, is sent through ToString.
            switch (value)
            {
                case null:
                    break;
                case int intValue:
                    bundle.PutLong(key, intValue);
                    break;
                case long longValue:
                    bundle.PutLong(key, longValue);
                    break;
                case double doubleValue:
                    bundle.PutDouble(key, doubleValue);
                    break;
                case decimal decimalValue:
                    // For example, 19.99m becomes the double 19.99; digits beyond double precision
                    // are rounded.
                    bundle.PutDouble(key, (double)decimalValue);
                    break;
                default:
                    bundle.PutString(key, value.ToString());
                    break;
            }
        }

        Analytics.LogEvent(eventName, bundle);
    }
}
