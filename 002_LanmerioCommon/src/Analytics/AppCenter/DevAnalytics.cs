/*
 * Reports non-fatal problems to App Center Crashes. When there is no caught exception, Report
 * wraps the message in CreationStackTraceException. That exception records the stack when it is
 * constructed, because an exception that is never thrown has no stack trace of its own.
 */
using Microsoft.AppCenter.Crashes;

namespace Lanmerio.Common.Analytics.AppCenter;

public class CreationStackTraceException : Exception
{
    private readonly string? _stackTrace = Environment.StackTrace;

    public CreationStackTraceException()
    {
    }

    public CreationStackTraceException(string message)
        : base(message)
    {
    }

    public CreationStackTraceException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    /// <summary>
    /// Uses the trace captured at construction, then the base trace, then a fixed text.
    /// </summary>
    public override string StackTrace => _stackTrace ?? base.StackTrace ?? "stack trace is not available";
}
public static class DevAnalytics
{
	public static void Report(string message, IDictionary<string, string>? parameters = null)
	{
		Crashes.TrackError(new CreationStackTraceException(message), parameters);
	}

	public static void Report(string message, Exception ex, IDictionary<string, string>? parameters = null)
	{
		// Adds the message under "devMessage" in the caller's own dictionary, and Add throws if
		// that key is already there.
		parameters ??= new Dictionary<string, string>();
		parameters.Add("devMessage", message);
		Crashes.TrackError(ex, parameters);
	}
}
