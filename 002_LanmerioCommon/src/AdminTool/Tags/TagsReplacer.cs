/*
 * Fills user-profile placeholders in admin-tool text. {firstname} and {lastname} are replaced with
 * the current profile's names, read through stored delegates on each Replace call. After
 * substitution, every remaining brace and braced span is stripped, so unknown tags are not shown.
 */
using System;
using System.Collections.Generic;
using Lanmerio.Common.PersonalCabinet;

namespace Lanmerio.Common.AdminTool.Tags
{
    internal sealed class TagsReplacer : ITagsReplacer
    {
        private const string LastNameTag = "{lastname}";

        private readonly IUserContext _userContext;

        /// <summary>
        /// Holds delegates rather than values, so a profile loaded or changed after construction is
        /// picked up by later Replace calls.
        /// </summary>
        private readonly Dictionary<string, Func<string>> _tagsAndValuesToReplace;

        public TagsReplacer(
            IUserContext userContext)
        {
            _userContext = userContext;
            _tagsAndValuesToReplace = GetTagsAndValuesToReplace();
        }

        public string Replace(string source)
        {
            // Null, empty or whitespace-only text is returned unchanged.
            if (string.IsNullOrWhiteSpace(source))
            {
                return source;
            }
            foreach (var tagAndValueToReplace in _tagsAndValuesToReplace)
            {
                if (tagAndValueToReplace.Key == LastNameTag)
                {
                    source = ReplaceLastName(source, tagAndValueToReplace.Value.Invoke());
                }
                else
                {
                    // With no profile the name is null, and string.Replace with a null replacement
                    // removes the tag.
                    source = source.Replace(tagAndValueToReplace.Key, tagAndValueToReplace.Value.Invoke());
                }
            }
            return ClearUnknownTags(source);
        }

        private Dictionary<string, Func<string>> GetTagsAndValuesToReplace()
        {
            var tagsAndValuesToReplace = new Dictionary<string, Func<string>>();
            tagsAndValuesToReplace.Add("{firstname}", () => _userContext.Profile?.FirstName);
            tagsAndValuesToReplace.Add(LastNameTag, () => _userContext.Profile?.LastName);
            return tagsAndValuesToReplace;
        }

        private static string ReplaceLastName(string source, string lastName)
        {
            var lastNamePos = source.IndexOf(LastNameTag, StringComparison.Ordinal);
            if (lastNamePos == -1)
            {
                return source;
            }
            if (!string.IsNullOrEmpty(lastName))
            {
                return source.Replace(LastNameTag, lastName);
            }
            // With an empty or null last name, only the first {lastname} is removed, together with
            // the character just before it, which is usually a separating space. For example,
            // "Anna {lastname}" becomes "Anna". At position 0 only the tag itself is removed. Any
            // further occurrences are stripped later by ClearUnknownTags.
            return lastNamePos > 0
                ? source.Remove(lastNamePos - 1, LastNameTag.Length + 1)
                : source.Remove(lastNamePos, LastNameTag.Length);
        }

        /// <summary>
        /// Works from the end of the text. Each pass looks at the last '{' and the last '}'. If the
        /// '}' comes after the '{', the whole span is cut; otherwise a lone or out-of-order brace
        /// is removed on its own. Every pass shortens the text, so the loop ends. Example: in
        /// "a}b{c" the '{' at index 3 comes after the '}' at 1, so the '{' is removed to give
        /// "a}bc", then the lone '}' goes, giving "abc".
        /// </summary>
        private static string ClearUnknownTags(string source)
        {
            while (true)
            {
                var startingBracketIndex = source.LastIndexOf('{');
                var closingBracketIndex = source.LastIndexOf('}');
                if (startingBracketIndex == -1 && closingBracketIndex == -1)
                {
                    return source;
                }
                if (startingBracketIndex == -1)
                {
                    source = source.Remove(closingBracketIndex, 1);
                }
                else if (closingBracketIndex == -1)
                {
                    source = source.Remove(startingBracketIndex, 1);
                }
                else if (closingBracketIndex > startingBracketIndex)
                {
                    source = source.Remove(startingBracketIndex, closingBracketIndex - startingBracketIndex + 1);
                }
                else
                {
                    source = source.Remove(startingBracketIndex, 1);
                }
            }
        }
    }
}
