// Stand-in for the Android host (Mono.Android): Android.Resource, the framework's own resource ids
// (android.R), with their real values.
namespace Android
{
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Background = 16908288;
            public const int Button1 = 16908313;
            public const int Button2 = 16908314;
            public const int Button3 = 16908315;
            public const int Content = 16908290;
            public const int Home = 16908332;
            public const int Icon = 16908294;
            public const int List = 16908298;
            public const int Message = 16908299;
            public const int Progress = 16908301;
            public const int Title = 16908310;
        }

        public sealed class Color
        {
            public const int Black = 17170444;
            public const int Transparent = 17170445;
            public const int White = 17170443;
        }

        /// <summary>
        /// Empty in this stub, while Android's android.R.attr defines many attribute ids.
        /// </summary>
        public sealed class Attribute
        {
        }
    }
}
