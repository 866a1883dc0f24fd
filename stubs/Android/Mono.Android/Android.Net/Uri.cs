// Stand-in for the Android host (Mono.Android): android.net.Uri, over System.Uri.
using System;
using Android.Runtime;

namespace Android.Net
{
    [Register("android/net/Uri")]
    public abstract class Uri : Java.Lang.Object
    {
        public static Uri Parse(string uriString) => new StringUri(uriString);

        public abstract string Scheme { get; }

        public abstract string Host { get; }

        public abstract string Path { get; }

        public abstract string Query { get; }

        private sealed class StringUri : Uri
        {
            private readonly string _value;
            private readonly System.Uri _uri;

            public StringUri(string value)
            {
                _value = value;
                // Unlike Android, a relative string gives null Scheme, Host, Path and Query.
                System.Uri.TryCreate(value, UriKind.Absolute, out _uri);
            }

            public override string Scheme => _uri?.Scheme;

            public override string Host => _uri?.Host;

            public override string Path => _uri?.AbsolutePath;

            public override string Query => _uri?.Query.TrimStart('?');

            public override string ToString() => _value;
        }
    }
}
