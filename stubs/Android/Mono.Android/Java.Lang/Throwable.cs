// Stand-in for the Android host (Mono.Android): java.lang.Throwable and the exceptions the app names. As
// in Mono.Android, Throwable is a .NET exception.
using System;
using Android.Runtime;

namespace Java.Lang
{
    [Register("java/lang/Throwable")]
    public class Throwable : System.Exception, IJavaObject
    {
        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }

        public Throwable(string message, System.Exception cause) : base(message, cause)
        {
        }

        /// <summary>
        /// Both arguments are ignored, unlike Mono.Android, which wraps the given JNI reference.
        /// </summary>
        public Throwable(IntPtr handle, JniHandleOwnership transfer)
        {
        }

        /// <summary>
        /// Every throwable here shares one fixed non-zero handle that Dispose never clears.
        /// </summary>
        public IntPtr Handle { get; } = new IntPtr(1);

        public void Dispose()
        {
        }
    }

    [Register("java/lang/Exception")]
    public class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }

        public Exception(string message, System.Exception cause) : base(message, cause)
        {
        }
    }

    [Register("java/lang/RuntimeException")]
    public class RuntimeException : Exception
    {
        public RuntimeException()
        {
        }

        public RuntimeException(string message) : base(message)
        {
        }

        public RuntimeException(string message, System.Exception cause) : base(message, cause)
        {
        }
    }

    [Register("java/lang/IllegalArgumentException")]
    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException()
        {
        }

        public IllegalArgumentException(string message) : base(message)
        {
        }
    }

    [Register("java/lang/IllegalStateException")]
    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message)
        {
        }
    }

    [Register("java/lang/ClassNotFoundException")]
    public class ClassNotFoundException : Exception
    {
        public ClassNotFoundException(string message) : base(message)
        {
        }
    }
}
