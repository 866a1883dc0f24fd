// Stand-in for Google Play services (Android.Gms.*): the SMS Retriever client, its broadcast's status, and
// the Task it returns with the await support of Android.Gms.Extensions. Play services are a device
// service: starting the retriever succeeds, and the SMS broadcast comes only from whoever sends it.
using System;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Runtime;

namespace Android.Gms.Tasks
{
    /// <summary>A Play services task that has already completed (or failed with its exception).</summary>
    [Register("com/google/android/gms/tasks/Task")]
    public class Task : Java.Lang.Object
    {
        internal Task(Java.Lang.Object result, Exception exception = null)
        {
            Result = result;
            Exception = exception;
        }

        public bool IsComplete => true;

        public bool IsSuccessful => Exception == null;

        public Java.Lang.Object Result { get; }

        public Exception Exception { get; }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task) =>
            (task.Exception == null
                ? System.Threading.Tasks.Task.FromResult(task.Result)
                : System.Threading.Tasks.Task.FromException<Java.Lang.Object>(task.Exception)).GetAwaiter();
    }
}

namespace Android.Gms.Auth.Api.Phone
{
    [Register("com/google/android/gms/auth/api/phone/SmsRetriever")]
    public sealed class SmsRetriever : Java.Lang.Object
    {
        public const string ExtraSmsMessage = "com.google.android.gms.auth.api.phone.EXTRA_SMS_MESSAGE";
        public const string ExtraStatus = "com.google.android.gms.auth.api.phone.EXTRA_STATUS";
        public const string SendPermission = "com.google.android.gms.auth.api.phone.permission.SEND";
        public const string SmsRetrievedAction = "com.google.android.gms.auth.api.phone.SMS_RETRIEVED";

        private SmsRetriever()
        {
        }

        public static SmsRetrieverClient GetClient(Context context) => new SmsRetrieverClient();
    }

    [Register("com/google/android/gms/auth/api/phone/SmsRetrieverClient")]
    public class SmsRetrieverClient : Java.Lang.Object
    {
        internal SmsRetrieverClient()
        {
        }

        public Android.Gms.Tasks.Task StartSmsRetriever() => new Android.Gms.Tasks.Task(null);
    }
}

namespace Android.Gms.Common.Apis
{
    [Register("com/google/android/gms/common/api/CommonStatusCodes")]
    public class CommonStatusCodes : Java.Lang.Object
    {
        public const int Success = 0;
        public const int Error = 13;
        public const int Timeout = 15;
    }

    /// <summary>The status put in the SMS broadcast's extras (com.google.android.gms.common.api.Status).</summary>
    [Register("com/google/android/gms/common/api/Status")]
    public sealed class Statuses : Java.Lang.Object
    {
        public Statuses(int statusCode) => StatusCode = statusCode;

        public int StatusCode { get; }
    }
}
