/*
 * Converts info-page DTOs into domain models. InfoPage mapping replaces null text and URL fields
 * with empty strings, and FAQ mapping numbers the questions in the order the DTO lists them.
 */
using System.Linq;

using Lanmerio.Common.InfoPages.DTO;
using Lanmerio.Common.InfoPages.Models;

namespace Lanmerio.Common.InfoPages
{
    public static class InfoPageMapper
    {
        /// <summary>
        /// Only the string fields that can be null are replaced with string.Empty. ContentType,
        /// Position and Slug are passed through unchanged.
        /// </summary>
        public static InfoPage ToModel(InfoResponseDto dto)
        {
            return new InfoPage(
                dto.ContentType,
                dto.Position,
                dto.Slug,
                dto.Url ?? string.Empty,
                dto.Title ?? string.Empty,
                dto.Content ?? string.Empty,
                dto.BannerUrl ?? string.Empty,
                dto.IconUrl ?? string.Empty);
        }

        /// <summary>
        /// The counter is captured by the lambda, and ToList runs it at once. Entries are therefore
        /// prefixed "1. ", "2. ", "3. " in the order of dto.Entries, and each call starts again
        /// from 1.
        /// </summary>
        public static FAQ ToModel(FAQResponseDto dto)
        {
            var counter = 0;
            return new FAQ(
                dto.Id,
                dto.Name,
                dto.Entries
                    .Select(x =>
                    {
                        var entry = ToModel(x);
                        entry.Question = entry.Question.Insert(0, $"{++counter}. ");
                        return entry;
                    }).ToList());
        }

        public static FAQEntry ToModel(FAQEntryDto dto)
        {
            return new FAQEntry(
                dto.Id,
                dto.Question,
                dto.Answer);
        }

        public static Tutorial ToModel(TutorialDto dto)
        {
            return new Tutorial(
                dto.ContentType,
                dto.Title,
                dto.Description,
                dto.Url,
                dto.BannerUrl);
        }
    }
}
