// Stand-in for Microsoft.Maui.Essentials (its plain net10.0 build throws for device APIs): a geographic
// position and the great-circle distance between two.
using System;

namespace Microsoft.Maui.Devices.Sensors
{
    /// <summary>
    /// A location here holds only latitude and longitude, while MAUI's Location also carries a
    /// timestamp, altitude, accuracy, speed and course.
    /// </summary>
    public class Location
    {
        private const double EarthRadiusKilometers = 6371.0;
        private const double KilometersPerMile = 1.609344;

        public Location()
        {
        }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        /// <summary>Distance over the earth's surface (haversine formula).</summary>
        public static double CalculateDistance(Location locationStart, Location locationEnd, DistanceUnits units)
        {
            var lat1 = ToRadians(locationStart.Latitude);
            var lat2 = ToRadians(locationEnd.Latitude);
            var dLat = lat2 - lat1;
            var dLon = ToRadians(locationEnd.Longitude - locationStart.Longitude);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                    + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            var kilometers = EarthRadiusKilometers * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return units == DistanceUnits.Miles ? kilometers / KilometersPerMile : kilometers;
        }

        private static double ToRadians(double degrees) => degrees * Math.PI / 180.0;

        public override string ToString() => $"Latitude: {Latitude}, Longitude: {Longitude}";
    }

    public enum DistanceUnits
    {
        Kilometers,
        Miles,
    }
}
