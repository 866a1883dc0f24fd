// Stand-in for the Android host (Mono.Android): android.os.Build (the device's facts, as plain values),
// Build.VERSION, BuildVersionCodes (real values) and Process.
using System;
using Android.Runtime;

namespace Android.OS
{
    [Register("android/os/Build")]
    public class Build : Java.Lang.Object
    {
        public static string Board => "standin";
        public static string Brand => "standin";
        public static string Device => "standin";
        public static string Fingerprint => "standin/standin/standin:15/0/0:user/release-keys";
        public static string Host => "localhost";
        public static string Manufacturer => "StandIn";
        public static string Model => "StandIn";
        public static string Product => "standin";

        [Register("android/os/Build$VERSION")]
        public class VERSION : Java.Lang.Object
        {
            /// <summary>
            /// Fixed at 35, so every check of SdkInt against these codes passes.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.VanillaIceCream;
        }
    }

    public enum BuildVersionCodes
    {
        Base = 1,
        Kitkat = 19,
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        SV2 = 32,
        Tiramisu = 33,
        UpsideDownCake = 34,
        VanillaIceCream = 35,
    }

    [Register("android/os/Process")]
    public class Process : Java.Lang.Object
    {
        public static int MyPid() => Environment.ProcessId;
    }
}
