// Stand-in for the DryIoc package (not served by the registry): the ImTools helpers the project calls,
// which pipe a value through a function or an action.
using System;

namespace DryIoc.ImTools
{
    public static class Fun
    {
        /// <summary>map(x): lets a value flow on through a method in a call chain.</summary>
        public static R To<T, R>(this T x, Func<T, R> map) => map(x);

        /// <summary>Runs effect on x and returns x itself.</summary>
        public static T Do<T>(this T x, Action<T> effect)
        {
            effect(x);
            return x;
        }
    }
}
