// Stand-in for Firebase Analytics (com.google.firebase.analytics.FirebaseAnalytics), a Google service:
// events and the user id are accepted, nothing is sent.
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Firebase.Analytics
{
    [Register("com/google/firebase/analytics/FirebaseAnalytics")]
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        private static FirebaseAnalytics _instance;

        private FirebaseAnalytics()
        {
        }

        public static FirebaseAnalytics GetInstance(Context context) => _instance ??= new FirebaseAnalytics();

        public void LogEvent(string name, Bundle parameters)
        {
        }

        public void SetUserId(string id)
        {
        }
    }
}
