/*
 * Category a log entry is filed under: general, user action, API request or crash.
 */
namespace Lanmerio.Common.Logs
{
    public enum LogType
    {
        Common,
        UserAction,
        ApiRequest,
        Crash
    }
}
