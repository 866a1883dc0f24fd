using System;
using System.Collections.Generic;

namespace Lanmerio.Common.PersonalCabinet.Authorization.Managers;

/// <summary>
/// Counts SMS code requests per phone. After a request the next one for the same phone is frozen
/// for SecondsToRetryPinGetting; once MaxPinGettingRetry requests were made it is frozen for
/// SecondsToRetryMaxRetryReached, after which the count starts again. Held as a singleton, so the
/// freeze outlives the PIN screen.
/// </summary>
public class PinRetryFreezeManager
{
    private readonly Dictionary<string, (int Count, DateTime LastRequest)> _requests = new();

    public void OnPinRequested(string phone)
    {
        lock (_requests)
        {
            var count = _requests.TryGetValue(phone, out var previous) ? previous.Count : 0;
            _requests[phone] = (count + 1, DateTime.UtcNow);
        }
    }

    /// <summary>
    /// How long the next request for the phone must still wait; zero when it may be sent now.
    /// </summary>
    public TimeSpan GetRemainingFreeze(string phone)
    {
        lock (_requests)
        {
            if (!_requests.TryGetValue(phone, out var request))
                return TimeSpan.Zero;

            var maxRetryReached = request.Count >= PersonalCabinetConstants.MaxPinGettingRetry;
            var freeze = TimeSpan.FromSeconds(maxRetryReached
                ? PersonalCabinetConstants.SecondsToRetryMaxRetryReached
                : PersonalCabinetConstants.SecondsToRetryPinGetting);

            var remaining = request.LastRequest + freeze - DateTime.UtcNow;
            if (remaining > TimeSpan.Zero)
                return remaining;

            if (maxRetryReached)
                _requests.Remove(phone);

            return TimeSpan.Zero;
        }
    }
}
