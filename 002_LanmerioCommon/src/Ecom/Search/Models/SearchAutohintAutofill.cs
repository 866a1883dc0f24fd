/*
 * Holds one autofill suggestion as two strings, Text and FullText, both set through the
 * constructor.
 */
namespace Lanmerio.Common.Ecom.Search.Models
{
    public class SearchAutohintAutofill
    {
        public SearchAutohintAutofill(string text, string fullText)
        {
            Text = text;
            FullText = fullText;
        }

        public string Text { get; set; }

        public string FullText { get; set; }
    }
}
