/*
 * Static mappings from product-part DTOs to app models. Numbers missing from the JSON become 0 and
 * the unit type gets a default, so the models carry non-nullable values. Only the DiscountDto
 * overload accepts a null DTO.
 */
using System;
using System.Globalization;
using System.Linq;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Ecom.Products.ViewModels;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// Maps the parts of a product DTO to their app models.
    /// </summary>
    public static class Mapper
    {
        /// <summary>
        /// A missing value becomes 0 and a missing unit type becomes ProductUnitType.Unit; Currency
        /// passes through unchanged, even when null.
        /// </summary>
        public static Price Map(PriceDto dto)
        {
            return new Price
            {
                Value = dto.Value ?? 0,
                Currency = dto.Currency,
                UnitType = dto.UnitType ?? ProductUnitType.Unit
            };
        }

        /// <summary>
        /// A missing quantity or store id becomes 0; a null shop list becomes an empty list, so
        /// Shops is never null.
        /// </summary>
        public static Stock Map(StockDto dto)
        {
            return new Stock
            {
                Qty = dto.Qty ?? 0,
                StoreId = dto.StoreId ?? 0,
                PriceFrom = dto.PriceFrom,
                NotAvailable = dto.NotAvailable,
                Shops = dto.Shops?.Select(s => new AvailableShop
                {
                    Id = s.Id,
                    Name = s.Name,
                    AddressString = s.AddressString,
                    Applied = s.Applied,
                    Qty = s.Qty,
                    Working = s.Working
                }).ToList() ?? new()
            };
        }

        /// <summary>
        /// No discount gives null; an end date that does not parse gives DateTime.MinValue.
        /// </summary>
        public static Discount Map(this DiscountDto dto)
        {
            if (dto == null)
            {
                return null;
            }

            // Parsing uses the invariant culture, so the result does not depend on the device's
            // language settings.
            DateTime.TryParse(dto.EndDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out var endDate);
            return new Discount(dto.Value ?? 0, dto.ValueInPercent ?? 0, endDate, dto.IsLoyaltyProgramDiscount);
        }

        /// <summary>
        /// dto must not be null here. Products go through Products.Mapper; a null product list
        /// stays null instead of becoming empty, unlike Stock.Shops.
        /// </summary>
        public static CategoryWithProduct Map(this CategoryWithProductDto dto)
        {
            return new CategoryWithProduct
            {
                Name = dto.Name,
                ParentCategoryCode = dto.ParentCategoryCode,
                ParentCategoryName = dto.ParentCategoryName,
                Products = dto.Products?.Select(p => Products.Mapper.Map(p)).ToArray()
            };
        }
    }
}
