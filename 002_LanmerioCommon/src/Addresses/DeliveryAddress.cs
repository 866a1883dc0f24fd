using System;

namespace Lanmerio.Common.Addresses;

/// <summary>
/// The customer's delivery address as the app keeps it; AddressMapper converts it to and from the
/// backend's UserAddress.
/// </summary>
public class DeliveryAddress
{
    public string AddressLine { get; set; } = string.Empty;

    public string? CountryCode { get; set; }

    public string? PostIndex { get; set; }

    public string? Region { get; set; }

    public Guid? RegionGuid { get; set; }

    public string? Area { get; set; }

    public string? AreaGuid { get; set; }

    public string? City { get; set; }

    public Guid? CityGuid { get; set; }

    public string? SettlementWithType { get; set; }

    public string? Street { get; set; }

    public string? House { get; set; }

    public string? Block { get; set; }

    public string? Flat { get; set; }

    public string? Floor { get; set; }

    public string? Porch { get; set; }

    public string? Intercom { get; set; }

    public string? Comment { get; set; }

    /// <summary>
    /// Null when the backend gave no coordinates that parse; stores cannot be looked up then.
    /// </summary>
    public Coordinate? Coordinate { get; set; }

    public bool IsDefault { get; set; }

    /// <summary>
    /// An address can be saved only down to the house and with coordinates.
    /// </summary>
    public bool IsValid => !string.IsNullOrWhiteSpace(House) && Coordinate != null;
}
