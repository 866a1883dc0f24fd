// Stand-in for the Android host (Mono.Android): java.lang.Runnable, Thread, JavaSystem, Runtime, Math.
using System;
using Android.Runtime;

namespace Java.Lang
{
    [Register("java/lang/Runnable")]
    public interface IRunnable : IJavaObject
    {
        void Run();
    }

    public sealed class Runnable : Object, IRunnable
    {
        private readonly Action _action;

        public Runnable(Action action) => _action = action;

        public void Run() => _action();
    }

    /// <summary>
    /// Unlike java.lang.Thread, this has no members: no Start, Run or Runnable constructor.
    /// </summary>
    [Register("java/lang/Thread")]
    public class Thread : Object
    {
    }

    /// <summary>
    /// Exit here ignores its status, which Java hands on as the process exit code.
    /// </summary>
    [Register("java/lang/System")]
    public static class JavaSystem
    {

        /// <summary>The app's process ends, as on the device (AndroidHost.EndProcess).</summary>
        public static void Exit(int status) => Android.App.AndroidHost.EndProcess();
    }

    [Register("java/lang/Runtime")]
    public sealed class Runtime : Object
    {
        private static readonly Runtime Instance = new Runtime();

        public static Runtime GetRuntime() => Instance;

        /// <summary>The app's process ends, as on the device (AndroidHost.EndProcess).</summary>
        public void Exit(int status) => Android.App.AndroidHost.EndProcess();
    }

    [Register("java/lang/Math")]
    public static class Math
    {
        public static double Max(double a, double b) => System.Math.Max(a, b);

        public static int Max(int a, int b) => System.Math.Max(a, b);

        public static double Min(double a, double b) => System.Math.Min(a, b);

        public static int Min(int a, int b) => System.Math.Min(a, b);

        public static int Abs(int a) => System.Math.Abs(a);

        public static float Abs(float a) => System.Math.Abs(a);

        public static double Abs(double a) => System.Math.Abs(a);
    }
}
