using System.Collections.Generic;

namespace Lanmerio.Common.Common
{
	/// <summary>
	/// A text with parts to highlight; the highlights also fill the text's {0}, {1} ... placeholders.
	/// </summary>
	public class AttributedText
	{
		public AttributedText(string text, params string[] highlights)
		{
			Text = highlights.Length > 0 ? string.Format(text, highlights) : text;
			Highlights = highlights;
		}

		public string Text { get; }

		public IReadOnlyList<string> Highlights { get; }

		public override string ToString() => Text;
	}
}
