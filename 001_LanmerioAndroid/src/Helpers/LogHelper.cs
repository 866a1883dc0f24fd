/*
 * Writes a tagged message to the Android log: error level when isError is set, else debug.
 */
namespace Lanmerio.Android.Helpers;

public static class LogHelper
{
    public static void Log(string tag, string message, bool isError = false)
    {
        if (isError)
        {
            global::Android.Util.Log.Error(tag, message);
        }
        else
        {
            global::Android.Util.Log.Debug(tag, message);
        }
    }
}
