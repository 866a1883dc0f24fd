/*
 * Holds display text with clickable fragments. The text is a format string whose {0}, {1}
 * placeholders receive the highlights, and each highlight is paired by index with the action to
 * run.
 */
using System;

namespace Lanmerio.Common.Common
{
    public class LinkedText
    {
        public LinkedText(string text, string highlight, Action action)
            : this(text, new[] { highlight }, new[] { action })
        {
        }

        public LinkedText(string text, string[] highlights, Action[] actions)
        {
            highlights ??= Array.Empty<string>();
            actions ??= Array.Empty<Action>();

            // Null arrays count as empty; otherwise highlight i needs action i, so the two counts
            // must match.
            if (highlights.Length != actions.Length)
            {
                throw new ArgumentException("Unequal number of links and actions");
            }

            // Text "Read the {0}" with highlight "terms" becomes "Read the terms"; a placeholder
            // without a matching highlight makes string.Format throw FormatException.
            Text = string.Format(text, highlights);
            Highlights = highlights;
            Actions = actions;
        }

        public string Text { get; }

        public string[] Highlights { get; }

        public Action[] Actions { get; }

        public override string ToString()
        {
            return Text;
        }
    }
}
