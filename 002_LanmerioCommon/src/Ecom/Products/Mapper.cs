/*
 * Converts the product DTOs received from the network layer into domain models: product lists,
 * single products, sort options, filters, redirects and nested parts such as cashback, promotions
 * and modifications. The overloads of Map are picked by parameter type. The ProductDto overload
 * calls the smaller overloads for nested parts, and hands price, stock and discount to DTO.Mapper
 * and the rating to ReviewMapper. Depending on the member, a missing optional part becomes a
 * default (an empty string or list, a new Price or Stock, -1) or stays null. The class holds no
 * state.
 */
using Description = Lanmerio.Common.Profile.Description;
using System;
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.ProducModels.Filters;
using Lanmerio.Common.Ecom.Reviews.Model;
using DTO = Lanmerio.Common.Ecom.DTO;


namespace Lanmerio.Common.Ecom.Products
{
    public static class Mapper
    {
        /// <summary>
        /// Maps every item and sets IsAdult on the result when at least one item has IsAdult true.
        /// Null Items yields an empty list with IsAdult false. The DTO's Range becomes TotalCount.
        /// </summary>
        public static ProductResult Map(ProductResultDto dto)
        {
            var isAdult = false;
            var list = new List<Product>(dto.Items?.Count ?? 0);
            foreach (var productDto in dto.Items ?? new List<ProductDto>())
            {
                // A null flag counts as false. The flag is never reset, so one adult item marks
                // the whole result.
                if (productDto.IsAdult == true)
                {
                    isAdult = true;
                }

                list.Add(Map(productDto));
            }

            return new ProductResult()
            {
                Items = list, 
                TotalCount = dto.Range,
                IsAdult = isAdult
            };
        }

        public static Product Map(ProductDto dto)
        {
            return new Product
            {
                Id = dto.Id ?? -1,
                ProductId = dto.ProductId,
                Code = dto.Code,
                Title = dto.Title,
                CategoryCodes = dto.CategoryCodes,
                VendorCode = dto.VendorCode ?? "",
                Price = (dto.Price == null ? null : DTO.Mapper.Map(dto.Price)) ?? new Price(),
                Stock = (dto.Stock == null ? null : DTO.Mapper.Map(dto.Stock)) ?? new Stock(),
                IsActive = dto.IsActive,
                IsAdult = dto.IsAdult ?? false,
                IsNew = dto.IsNew,
                IsSaleActive = dto.IsSaleActive == true && dto.OldPrice?.Value != null,
                OldPrice = (dto.OldPrice == null ? null : DTO.Mapper.Map(dto.OldPrice)) ?? new Price(),
                Media = dto.Media ?? new List<int>(),
                Description = new Description
                {
                    Content = dto.Description?.Content ?? ""
                },
                Characteristics = dto.Characteristics?
                                      .Select(item => Map(item))
                                      .ToList() 
                                  ?? new List<Characteristic>(),
                Brand = new BrandDto
                {
                    Code = dto.Brand?.Code,
                    Name = dto.Brand?.Name
                },
                GimaId = dto.GimaId ?? "",
                BasketStep = dto.BasketStep,
                Discount = DTO.Mapper.Map(dto.Discount),
                Collectible = Map(dto.Collectible),
                Cashback = dto.Cashback == null ? null : Map(dto.Cashback),
                EnergyValue = Map(dto.EnergyValue),
                Modifications = Map(dto.Modifications),
                RegionalCategory = dto.RegionalCategory,
                PlusOnePromotion = dto.PlusOnePromotion == null ? null : Map(dto.PlusOnePromotion),
                Gluings = Map(dto.Gluings),
                Rate = dto.Rate == null ? null : Reviews.Model.ReviewMapper.Map(dto.Rate),
                ReviewingIsAllowed = dto.ReviewingIsAllowed,
                InWaitList = dto.InWaitList ?? false,
            };
        }

        /// <summary>
        /// Copies each sort type in order, renaming Serial to SerialNumber.
        /// </summary>
        public static ProductSortTypes Map(ProductSortTypesDto dto)
        {
            return new ProductSortTypes()
            {
                Items = dto.Items.Select(sortTypeDto => new ProductSortType()
                {
                    SerialNumber = sortTypeDto.Serial,
                    Name = sortTypeDto.Name,
                    Field = sortTypeDto.Field,
                    Direction = sortTypeDto.Direction
                }).ToList()
            };
        }

        public static Product[] Map(IEnumerable<ProductDto> dtos)
        {
            return dtos.Select(p => Map(p)).ToArray();
        }

        /// <summary>
        /// Null maps to null. Otherwise the four fields are copied as they are.
        /// </summary>
        public static CollectibleInfo? Map(CollectibleInfoDto? dto)
        {
            if (dto == null)
            {
                return null;
            }
            return new CollectibleInfo()
            {
                Stamps = dto.Stamps,
                Limit = dto.Limit,
                LimitType = dto.LimitType,
                InformerText = dto.InformerText
            };
        }

        /// <summary>
        /// Null maps to an empty Characteristic, not to null, so a characteristics list built with
        /// this overload has no null entries.
        /// </summary>
        public static Characteristic Map(CharacteristicDto? dto)
        {
            if (dto == null)
            {
                return new Characteristic();
            }

            return new Characteristic()
            {
                Id = dto.Id,
                Title = dto.Title,
                Value = dto.Value
            };
        }

        /// <summary>
        /// Percent wins over points when both are set. For example, Percent 5 with Point 100 gives
        /// a 5 Percent cashback, and Percent 0 with Point 100 gives 100 Points. When both are
        /// missing or zero the result is null. A missing Limit becomes 999, a missing LimitType
        /// becomes 0 and a missing IsDelayed becomes false.
        /// </summary>
        public static Cashback? Map(CashbackDto? dto)
        {
            if ((dto.Percent ?? 0) == 0 && (dto.Point ?? 0) == 0)
            {
                return null;
            }

            if ((dto.Percent ?? 0) > 0)
            {
                return new Cashback
                {
                    Amount = dto.Percent.Value,
                    CalculationType = CashbackCalculationType.Percent,
                    Limit = dto.Limit ?? 999,
                    LimitType = dto.LimitType ?? 0,
                    IsDelayed = dto.IsDelayed ?? false
                };
            }

            return new Cashback
            {
                Amount = dto.Point.Value,
                CalculationType = CashbackCalculationType.Points,
                Limit = dto.Limit ?? 999,
                LimitType = dto.LimitType ?? 0,
                IsDelayed = dto.IsDelayed ?? false
            };
        }

        public static EnergyValue? Map(EnergyValueDto? dto)
        {
            // Returns null when the DTO is absent or all four nutrients are missing. Once any one
            // of them is set, the others are copied even if they are null.
            if (dto == null || (!dto.Calories.HasValue && !dto.Fats.HasValue && !dto.Carbs.HasValue && !dto.Proteins.HasValue))
            {
                return null;
            }

            return new EnergyValue
            {
                Proteins = dto.Proteins,
                Fats = dto.Fats,
                Carbs = dto.Carbs,
                Calories = dto.Calories
            };
        }
        
        /// <summary>
        /// Flattens the groups: each property of each gluing becomes one GluingProperty that
        /// carries its group's code. For example, two gluings with 3 and 2 properties give 5
        /// entries.
        /// </summary>
        public static List<GluingProperty> Map(List<GluingDto> gluings)
        {
            return gluings
                .SelectMany(g => g.Properties.Select(p => new GluingProperty(g.Code, p.Name, p.Code, p.Value, p.SortOrder)))
                .ToList();
        }

        public static List<ProductModification> Map(List<ProductModificationDto>? dto)
        {
            // Null and empty inputs both give a new empty list.
            if (dto == null || !dto.Any())
            {
                return new List<ProductModification>();
            }

            return dto.Select(m => new ProductModification
            {
                Code = m.Code,
                Name = m.Name,
                ViewType = m.ViewType,
                Values = m.Values.Select(v => new ProductModificationValue
                {
                    Description = v.Description,
                    PreviewImageId = v.PreviewImageId,
                    Key = v.Value,
                    ImageIds = v.Image ?? new List<string>()

                }).ToList()
            }).ToList();
        }

        /// <summary>
        /// Missing filters or redirects become empty arrays, and missing SelectedFilters becomes an
        /// empty dictionary. ProductCounter is passed through as it is.
        /// </summary>
        public static ProductFilterResult Map(ProductFilterResponseDto @this)
        {
            var filters = @this.Filters?.Select(f => Map(f)).ToArray() ?? [];
            var redirects = @this.RequiredRedirectFor?.Select(f => Map(f)).ToArray() ?? [];
            
            return new ProductFilterResult(
                filters,
                redirects,
                @this.ProductCounter,
                @this.SelectedFilters ?? new Dictionary<string, object?>()
            );
        }
        
        public static ProductFilter Map(ProductFilterDto @this)
        {
            var name = @this.Name;
            var code = @this.Code;
            var url = @this.Url;
            var type = @this.Type;
            var isFixed = @this.IsFixed;
            var isUrlContain = @this.IsUrlContain;
            // A missing PositionInUrl becomes -1. The other fields are passed unchanged, and
            // missing Items become an empty array.
            var positionInUrl = @this.PositionInUrl ?? -1;
            var sort = @this.Sort;
            var min = @this.Min;
            var max = @this.Max;
            var disabled = @this.Disabled;
            var isForActive = @this.IsForActive;
            var items = @this.Items?.Select(f => Map(f)).ToArray() ?? [];
            
            return new ProductFilter(
                name,
                code,
                url,
                type,
                isFixed,
                isUrlContain,
                positionInUrl,
                sort,
                min,
                max,
                disabled,
                isForActive,
                items
            );
        }

        public static ProductFilterMultiItem Map(ProductResultFilterMultiItemDTO @this)
        {
            // A missing Disabled flag becomes false.
            return new ProductFilterMultiItem(@this.Name, @this.Code, @this.Disabled ?? false, @this.IsForActive, @this.Counter);
        }
        
        public static RequestRedirect Map(RequestRedirectDto @this)
        {
            return new RequestRedirect(@this.RedirectFrom, @this.RedirectTo);
        }

        public static PlusOnePromotion? Map(PlusOnePromotionDto? dto)
        {
            // A missing or zero Value means no promotion, so the result is null. Otherwise the
            // value and both dates are copied.
            if ((dto.Value ?? 0) == 0)
            {
                return null;
            }

            return new PlusOnePromotion()
            {
                Value = dto.Value,
                DateStart = dto.DateStart,
                DateEnd = dto.DateEnd,
            };
        }
    }
}
