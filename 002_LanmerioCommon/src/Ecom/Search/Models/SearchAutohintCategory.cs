/*
 * Carries one category hint: a numeric Id plus Code and Name strings, all passed to the
 * constructor.
 */
namespace Lanmerio.Common.Ecom.Search.Models
{
    public class SearchAutohintCategory
    {
        public SearchAutohintCategory(int id, string code, string name)
        {
            Id = id;
            Code = code;
            Name = name;
        }

        public int Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }
    }
}
