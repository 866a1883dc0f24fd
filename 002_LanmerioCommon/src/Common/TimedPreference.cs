/*
 * Wraps a stored value with a UTC expiration time that defaults to 30 days after creation.
 * Expiration and Value are serialized under the names expiration and value.
 */
using System;
using Newtonsoft.Json;

namespace Lanmerio.Common.Common
{
    internal class TimedPreference<T>
    {
        private const int PreferencesLifeSpanDays = 30;

        [JsonConstructor]
        public TimedPreference(T value, TimeSpan lifespan)
        {
            Value = value;
            Expiration = DateTime.UtcNow.Add(lifespan);
        }

        public TimedPreference(T value)
        {
            Value = value;
            Expiration = DateTime.UtcNow.Add(TimeSpan.FromDays(PreferencesLifeSpanDays));
        }

        [JsonProperty("expiration")]
        public DateTime Expiration { get; set; }

        [JsonProperty("value")]
        public T Value { get; set; }
    }
}
