using System;
using AndroidX.Fragment.App;
using Java.Lang;

namespace Lanmerio.Android.Extensions;

public static class FragmentFactoryExtensions
{
    /// <summary>
    /// Creates the fragment through the factory, as the system does when it recreates one.
    /// </summary>
    public static T Instantiate<T>(this FragmentFactory factory) where T : Fragment
    {
        return (T)factory.Instantiate(typeof(T));
    }

    public static Fragment Instantiate(this FragmentFactory factory, Type fragmentType)
    {
        var javaClass = Class.FromType(fragmentType);
        return factory.Instantiate(javaClass.ClassLoader, javaClass.Name);
    }
}
