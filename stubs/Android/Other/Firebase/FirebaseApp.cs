// Stand-in for Firebase (com.google.firebase.FirebaseApp), a Google service: initializing it is accepted.
using Android.Content;
using Android.Runtime;

namespace Firebase
{
    [Register("com/google/firebase/FirebaseApp")]
    public class FirebaseApp : Java.Lang.Object
    {
        private static FirebaseApp _instance;

        private FirebaseApp()
        {
        }

        public static FirebaseApp InitializeApp(Context context) => _instance ??= new FirebaseApp();
    }
}
