namespace Lanmerio.Common.Addresses;

/// <summary>
/// Latitude and longitude of a delivery address, as the store lookups take them.
/// </summary>
public class Coordinate
{
    public Coordinate(float lat, float lon)
    {
        Lat = lat;
        Lon = lon;
    }

    public float Lat { get; set; }

    public float Lon { get; set; }
}
