/*
 * Pairs a popular hint's Text with an integer Amount; SearchTextRecomItemViewModel shows only the
 * Text.
 */
namespace Lanmerio.Common.Ecom.Search.Models
{
    public class SearchAutohintPopular
    {
        public SearchAutohintPopular(string text, int amount)
        {
            Text = text;
            Amount = amount;
        }

        public string Text { get; set; }

        public int Amount { get; set; }
    }
}
