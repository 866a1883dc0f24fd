/*
 * Builds a checked, read-only list of replacement methods through CreateInstance. On bad input it
 * returns an empty collection and sets the exception out-parameter instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.Replacements
{
    /// <summary>
    /// Represents read-only collection of replacements that determine logic of product replacement for a given order
    /// </summary>
    public class ReplacementsCollection : ReadOnlyCollection<ReplacementDto>
    {
        [JsonConstructor]
        private ReplacementsCollection(IList<ReplacementDto> replacements) : base(replacements)
        {
        }
        
        /// <summary>
        /// A fresh empty instance is built on each access rather than cached.
        /// </summary>
        private static ReplacementsCollection Empty => new ReplacementsCollection(new List<ReplacementDto>());

        /// <summary>
        /// The rules are: at most one default and unique Ids, and with no default the first item is
        /// promoted. For example, Ids 1,2 with no default yield item 1 marked as default, while Ids
        /// 1,1 yield Empty plus an ArgumentException.
        /// </summary>
        public static ReplacementsCollection CreateInstance(IEnumerable<ReplacementDto> replacements, out Exception exception)
        {
            exception = null;
            var replacementList = replacements.ToList();

            if (replacementList.Count == 0)
                return Empty;
            
            if (replacementList.Count(x => x.IsDefault) > 1)
            {
                exception = new ArgumentException($"{nameof(ReplacementsCollection)},{nameof(CreateInstance)}: Only one default replacement is allowed");
                return Empty;
            }

            // This sets IsDefault on the caller's own DTO object, because ToList copies only
            // references.
            if (replacementList.Count(x => x.IsDefault) < 1 && replacementList.Count > 0)
                replacementList[0].IsDefault = true;
            
            if (replacementList.Select(x => x.Id).Distinct().Count() != replacementList.Select(x => x.Id).Count())
            {
                exception = new ArgumentException($"{nameof(ReplacementsCollection)},{nameof(CreateInstance)}: Replacement methods must be unique");
                return Empty;
            }

            return new ReplacementsCollection(replacementList);
        }
    }
}
