/*
 * Adapts a .NET Action into a Java Runnable so it can be handed to Android APIs; Run invokes the
 * callback directly.
 */
using System;
using Android.Runtime;
using Java.Lang;
using Object = Java.Lang.Object;

namespace Lanmerio.Android.Common
{
    public class RunnableWrapper : Object, IRunnable
    {
        private readonly Action _callback;

        public RunnableWrapper(Action callback)
        {
            _callback = callback;
        }

        public void Run()
        {
            _callback();
        }
    }
}
