/*
 * Severity of a log entry, as taken by ILogService.Log: info or error.
 */
namespace Lanmerio.Common.Logs
{
    public enum LogLevel
    {
        Info,
        Error
    }
}
