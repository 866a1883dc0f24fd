using System;
using System.Threading.Tasks;

namespace Lanmerio.Common.Sms;

/// <summary>
/// Android SMS reader: call Prepare once, then listeners get incoming messages.
/// </summary>
public interface ISmsRetriever
{
    /// <summary>
    /// Prepares device to receive android sms message. Required before using. Must be called only once.
    /// </summary>
    /// <returns>True if prepared</returns>
    Task<bool> Prepare();

    /// <summary>
    /// Add listener to be called when sms retained
    /// </summary>
    /// <param name="listener"></param>
    /// <returns></returns>
    IDisposable AddListener(ISmsRetrieverListener listener);
}

/// <summary>
/// Disposing the handle returned by AddListener stops the callbacks.
/// </summary>
public interface ISmsRetrieverListener
{
    void OnSmsRecieved(string sms);
}
