/*
 * Holds one promotion as loaded from the admin tool. The constructor turns nullable Unix
 * timestamps into DateTime values, and Equals compares every field, including the position list
 * element by element. Only the five category properties can be changed after construction; the
 * others are fixed by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.Deeplinks;
using Lanmerio.Common.Helpers;

namespace Lanmerio.Common.AdminTool
{
    public class Promotion : System.IEquatable<Promotion>
    {
        /// <summary>
        /// Takes every field in one call, and gimaId falls back to an empty string when the caller
        /// leaves it out.
        /// </summary>
        public Promotion(
            int id,
            string name,
            string picture,
            long? beginsOn,
            long? endsOn,
            string categoryСode,
            string categoryTitle,
            string categoryDescription,
            string categoryLinkText,
            string categoryLink,
            string description,
            string url,
            PromotionKind promotionKind,
            DeeplinkType? deeplink,
            string deeplinkId,
            List<Position> positions,
            string gimaId = "")
        {
            Id = id;
            Name = name;
            Picture = picture;
            // A null timestamp is replaced by 0 before conversion, so a missing start or end
            // becomes whatever ConvertFromUnixTimestamp returns for Unix time 0, never a null
            // date.
            BeginsOn = TimeHelper.ConvertFromUnixTimestamp(beginsOn ?? 0);
            EndsOn = TimeHelper.ConvertFromUnixTimestamp(endsOn ?? 0);
            CategoryCode = categoryСode;
            CategoryTitle = categoryTitle;
            CategoryDescription = categoryDescription;
            CategoryLinkText = categoryLinkText;
            CategoryLink = categoryLink;
            Description = description;
            Url = url;
            Positions = positions;
            PromotionKind = promotionKind;
            Deeplink = deeplink;
            DeeplinkId = deeplinkId;
            GimaId = gimaId;
        }

        public int Id { get; }

        public string Name { get; }

        public string Picture { get; }

        public DateTime BeginsOn { get; }

        public DateTime EndsOn { get; }

        /// <summary>
        /// Unlike the other properties, the category fields have public setters, so code holding a
        /// Promotion can overwrite them.
        /// </summary>
        public string CategoryCode { get; set; }

        public string CategoryTitle { get; set; }

        public string CategoryDescription { get; set; }

        public string CategoryLinkText { get; set; }

        public string CategoryLink { get; set; }

        public string Description { get; }

        public string Url { get; }

        public PromotionKind PromotionKind { get; }

        public List<Position> Positions { get; }

        public DeeplinkType? Deeplink { get; }

        public string DeeplinkId { get; }

        public string GimaId { get; }

        /// <summary>
        /// Strings are compared with ==, which is ordinal value equality, and a null other gives
        /// false.
        /// </summary>
        public bool Equals(Promotion other)
        {
            if (other == null) return false;
            return Id == other.Id &&
                Name == other.Name &&
                Picture == other.Picture &&
                BeginsOn == other.BeginsOn &&
                EndsOn == other.EndsOn &&
                CategoryCode == other.CategoryCode &&
                CategoryTitle == other.CategoryTitle &&
                    CategoryDescription == other.CategoryDescription &&
                    CategoryLinkText == other.CategoryLinkText &&
                    CategoryLink == other.CategoryLink &&
                Description == other.Description &&
                Url == other.Url &&
                (Positions == other.Positions || (Positions != null && other.Positions != null && Positions.SequenceEqual(other.Positions))) &&
                PromotionKind == other.PromotionKind &&
                Deeplink == other.Deeplink &&
                DeeplinkId == other.DeeplinkId &&
                GimaId == other.GimaId;
        }
    }
}
