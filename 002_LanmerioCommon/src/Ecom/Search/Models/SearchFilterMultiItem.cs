/*
 * Holds one filter option: Name, Code, a Disabled flag and a Counter; SearchRadioFilterViewModel
 * shows Name as the title and Counter as text.
 */
namespace Lanmerio.Common.Ecom.Search.Models
{
    public class SearchFilterMultiItem
    {
        public SearchFilterMultiItem(string name, string code, bool disabled, int counter)
        {
            Name = name;
            Code = code;
            Disabled = disabled;
            Counter = counter;
        }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Disabled { get; set; }

        public int Counter { get; set; }
    }
}
