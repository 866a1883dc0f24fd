using System;
using System.Collections.Generic;
using Lanmerio.Common.Profile.Orders.Enums;

namespace Lanmerio.Common.Profile.Orders.Models;

/// <summary>
/// Flattened delivery data: the address parts as plain strings, without the guid, country, post
/// index, intercom and comment fields of the DTO, plus the products.
/// </summary>
public class DeliveryInfoModel
{
    public DateTime DeliveryDate { get; set; }

    public string DeliveryTime { get; set; }

    public DeliveryMethod DeliveryMethod { get; set; }
    public string Address { get; set; } 
    public string Region { get; set; }
    public string Area { get; set; }
    public string City { get; set; }
    public string Street { get; set; }
    public string House { get; set; }
    public string Block { get; set; }
    public string Flat { get; set; }
    public string Floor { get; set; }
    public string Porch { get; set; }
        

    /// <summary>
    /// These are plain doubles, unlike the nullable coordinates of DeliveryAddressDto, so a missing
    /// coordinate cannot be told apart from 0 here.
    /// </summary>
    public double GeoLat { get; set; }

    public double GeoLon { get; set; }
    public List<ProductModel> Products { get; set; }
}
