// Stand-in for the Android host (Mono.Android): namespaces the app imports without naming a type from them
// (Android.Accounts, Java.Lang.Ref, Javax.Crypto). Each holds its principal class, so the import resolves.
using Android.Runtime;

namespace Android.Accounts
{
    [Register("android/accounts/AccountManager")]
    public class AccountManager : Java.Lang.Object
    {
    }
}

namespace Java.Lang.Ref
{
    [Register("java/lang/ref/WeakReference")]
    public class WeakReference : Java.Lang.Object
    {
        private readonly System.WeakReference<Java.Lang.Object> _target;

        public WeakReference(Java.Lang.Object referent) => _target = new System.WeakReference<Java.Lang.Object>(referent);

        public Java.Lang.Object Get() => _target.TryGetTarget(out var target) ? target : null;
    }
}

namespace Javax.Crypto
{
    [Register("javax/crypto/Cipher")]
    public class Cipher : Java.Lang.Object
    {
    }
}
