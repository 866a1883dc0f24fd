/*
 * Immutable model of a popup promotion. PromotionMapper builds it from ExtraPromotionDto with the
 * dates already converted to DateTime. Every property is get-only and is set once in the
 * constructor.
 */
using System;
using Lanmerio.Common.AdminTool.Enums;

namespace Lanmerio.Common.AdminTool
{
    /// <summary>
    /// A popup promotion shown once on a given screen (Location, LocationId) while its dates run;
    /// tapping it leads to Transition / TransitionCode.
    /// </summary>
    public class ExtraPromotion
    {
        /// <summary>
        /// Stores each argument as given, with no checks. When the mapper builds it, a missing
        /// begins_on or ends_on arrives here as the conversion of timestamp 0, not as null, so both
        /// dates always hold a value.
        /// </summary>
        public ExtraPromotion(
            int id,
            string name,
            string picture,
            DateTime beginsOn,
            DateTime endsOn,
            ExtraPromotionLocation location,
            long? locationId,
            ExtraPromotionTransition transition,
            string transitionCode,
            long? regionId)
        {
            Id = id;
            Name = name;
            Picture = picture;
            BeginsOn = beginsOn;
            EndsOn = endsOn;
            Location = location;
            LocationId = locationId;
            Transition = transition;
            TransitionCode = transitionCode;
            RegionId = regionId;
        }

        public int Id { get; }

        public string Name { get; }

        public string Picture { get; }

        public DateTime BeginsOn { get; }

        public DateTime EndsOn { get; }

        public ExtraPromotionLocation Location { get; }

        public long? LocationId { get; }

        public ExtraPromotionTransition Transition { get; }

        public string TransitionCode { get; }

        public long? RegionId { get; }
    }
}
