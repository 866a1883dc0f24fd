/*
 * Copies the address fields in both directions. Most fields pass through as they are. Only the
 * region GUID, the coordinates and the default flag are parsed, formatted or defaulted, and
 * coordinates cross as invariant-culture strings.
 */
using System;
using System.Globalization;
using Lanmerio.Common.Ecom.DTO;

namespace Lanmerio.Common.Addresses;

/// <summary>
/// Converts between the backend address DTO and the app's DeliveryAddress; coordinates travel as
/// invariant-culture strings.
/// </summary>
public static class AddressMapper
{
    /// <summary>
    /// A RegionGuid that does not parse becomes null. Coordinates need both strings to parse with
    /// the invariant culture: GeoLat "55.75" with GeoLon "37.62" gives a Coordinate, while "55,75"
    /// or a missing GeoLon gives null, which makes IsValid false. A null IsDefault reads as false
    /// and a null AddressString as empty.
    /// </summary>
    public static DeliveryAddress ToAddress(this UserAddress dto)
    {
        return new DeliveryAddress
        {
            AddressLine = dto.AddressString ?? string.Empty,
            CountryCode = dto.CountryCode,
            PostIndex = dto.PostIndex,
            Region = dto.Region,
            RegionGuid = Guid.TryParse(dto.RegionGuid, out var regionGuid) ? regionGuid : null,
            Area = dto.Area,
            AreaGuid = dto.AreaGuid,
            City = dto.City,
            CityGuid = dto.CityGuid,
            SettlementWithType = dto.SettlementWithType,
            Street = dto.Street,
            House = dto.House,
            Block = dto.Block,
            Flat = dto.Flat,
            Floor = dto.Floor,
            Porch = dto.Porch,
            Intercom = dto.Intercom,
            Comment = dto.Comment,
            Coordinate = float.TryParse(dto.GeoLat, NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                         && float.TryParse(dto.GeoLon, NumberStyles.Float, CultureInfo.InvariantCulture, out var lon)
                ? new Coordinate(lat, lon)
                : null,
            IsDefault = dto.IsDefault ?? false
        };
    }

    /// <summary>
    /// A null RegionGuid is sent as an empty string, which ToAddress reads back as null. A null
    /// Coordinate sends both GeoLat and GeoLon as null. Numbers are written with the invariant
    /// culture so ToAddress can parse them again.
    /// </summary>
    public static UserAddress ToUserAddress(this DeliveryAddress address)
    {
        return new UserAddress
        {
            AddressString = address.AddressLine,
            CountryCode = address.CountryCode,
            PostIndex = address.PostIndex,
            Region = address.Region,
            RegionGuid = address.RegionGuid?.ToString() ?? string.Empty,
            Area = address.Area,
            AreaGuid = address.AreaGuid,
            City = address.City,
            CityGuid = address.CityGuid,
            SettlementWithType = address.SettlementWithType,
            Street = address.Street,
            House = address.House,
            Block = address.Block,
            Flat = address.Flat,
            Floor = address.Floor,
            Porch = address.Porch,
            Intercom = address.Intercom,
            Comment = address.Comment,
            GeoLat = address.Coordinate?.Lat.ToString(CultureInfo.InvariantCulture),
            GeoLon = address.Coordinate?.Lon.ToString(CultureInfo.InvariantCulture),
            IsDefault = address.IsDefault
        };
    }
}
