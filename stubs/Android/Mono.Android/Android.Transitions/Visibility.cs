// Stand-in for the Android host (Mono.Android): android.transition.Transition and Visibility (its mode
// constants).
using Android.Runtime;

namespace Android.Transitions
{
    [Register("android/transition/Transition")]
    public abstract class Transition : Java.Lang.Object
    {
        public long Duration { get; set; }
    }

    [Register("android/transition/Visibility")]
    public abstract class Visibility : Transition
    {
        public const int ModeIn = 1;
        public const int ModeOut = 2;

        public int Mode { get; set; } = ModeIn | ModeOut;
    }
}
