// Stand-in for Microsoft.Maui.Essentials (its plain net10.0 build throws for device APIs): the position
// sensor. This host has no GPS: it never gets a fix (null), as a device indoors.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Maui.Devices.Sensors
{
    public interface IGeolocation
    {
        Task<Location> GetLocationAsync(GeolocationRequest request);
    }

    public static class Geolocation
    {
        public static IGeolocation Default { get; } = new NoFixGeolocation();

        private sealed class NoFixGeolocation : IGeolocation
        {
            public Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult<Location>(null);
        }
    }

    public class GeolocationRequest
    {
        public GeolocationRequest()
        {
        }

        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; } = GeolocationAccuracy.Default;

        public TimeSpan Timeout { get; set; }
    }

    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5,
    }
}
