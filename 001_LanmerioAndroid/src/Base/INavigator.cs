/*
 * Navigates to a fragment type, optionally passing a reference-type parameter. Two overloads also
 * take an add flag, and each implementation decides how to handle it.
 */
using Android.App;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Lanmerio.Android.Base;

public interface INavigator
{
    void NavigateTo<TFragment>() where TFragment : Fragment;

    void NavigateTo<TFragment>(bool add) where TFragment : Fragment;

    void NavigateTo<TFragment, TParameter>(TParameter parameter) where TFragment : Fragment where TParameter : class;

    void NavigateTo<TFragment, TParameter>(TParameter parameter, bool add) where TFragment : Fragment where TParameter : class;

}
