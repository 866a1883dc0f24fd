/*
 * Receives a result of type T together with its request code.
 */
using Android.OS;
using AndroidX.Fragment.App;

namespace Lanmerio.Android.Base;

internal interface IFragmentResultReceiver<T>
{
    void OnResult(int requestCode, T value);
}
