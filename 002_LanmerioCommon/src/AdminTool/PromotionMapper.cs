/*
 * Turns admin tool promotion DTOs into immutable models, replacing missing values so the models
 * get non-null lists, ids and dates.
 */
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.AdminTool.DTO;
using Lanmerio.Common.Helpers;

namespace Lanmerio.Common.AdminTool
{
    /// <summary>
    /// Maps the admin tool promotion DTOs to their models.
    /// </summary>
    public static class PromotionMapper
    {
        /// <summary>
        /// A null Positions list becomes an empty one before each element passes through
        /// PromotionPositionConverter.FromDTOToModel, so the model always gets a list. A null
        /// GimaId becomes "". The dates pass on as nullable timestamps.
        /// </summary>
        public static Promotion ToModel(PromotionDto dto) =>
            new Promotion(
                dto.Id,
                dto.Name,
                dto.Picture,
                dto.BeginsOn,
                dto.EndsOn,
                dto.CategoryCode,
                dto.CategoryTitle,
                dto.CategoryDescription,
                dto.CategoryLinkText,
                dto.CategoryLink,
                dto.Description,
                dto.Url,
                dto.Kind,
                dto.Deeplink,
                dto.DeeplinkId,
                (dto.Positions ?? new System.Collections.Generic.List<PromotionPosition>())
                    .Select(x => PromotionPositionConverter.FromDTOToModel(x))
                    .ToList(),
                dto.GimaId ?? "");

        /// <summary>
        /// Missing timestamps are replaced by 0 before conversion. For example, EndsOn null gives
        /// ConvertFromUnixTimestamp(0), so ExtraPromotion never receives a null date.
        /// </summary>
        public static ExtraPromotion ToModel(ExtraPromotionDto dto) =>
            new ExtraPromotion(
                dto.Id,
                dto.Name,
                dto.Picture,
                TimeHelper.ConvertFromUnixTimestamp(dto.BeginsOn ?? 0),
                TimeHelper.ConvertFromUnixTimestamp(dto.EndsOn ?? 0),
                dto.Location,
                dto.LocationId,
                dto.Transition,
                dto.TransitionCode,
                dto.RegionId);
    }
}
