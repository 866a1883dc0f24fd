/*
 * Describes one category node in a tree: child categories sit in Items, and the JsonIgnore members
 * are computed or set in memory and are left out of Newtonsoft.Json output.
 */
using Lanmerio.Common.Ecom.ProducModels;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom
{
    public class Category
    {
        public long Id { get; set; }
        public string? Code { get; set; }
        public bool IsAdult { get; set; }
        public string? Name { get; set; }
        public string? Icon { get; set; }
        public List<Category>? Items { get; set; }
        public string? Image { get; set; }
        public string? TopCategoryImageUrl { get; set; }
        public CategoryType Type { get; set; }
        public int ProductsCount { get; set; }

        [JsonIgnore]
        public bool HasChildCategories => Items != null && Items.Count > 0;

        /// <summary>
        /// Computed recursively on every read, so each access walks the whole subtree again.
        /// </summary>
        [JsonIgnore]
        public int CategoryLevel
        {
            get
            {
                // A node with null Items or at most one child counts as level 3, even when that
                // single child has children of its own. With two or more children, the node is 2
                // when every child is level 3 and 1 otherwise. Example: two leaf children give 2,
                // and children that include a level-2 node give 1.
                if (Items == null || Items.Count <= 1)
                {
                    return 3;
                }

                if (Items.All((i) => i.CategoryLevel == 3))
                {
                    return 2;
                }
                return 1;
            }
        }

        [JsonIgnore]
        public Dictionary<int, ProductSortSelection>? DefaultSortMap { get; set; }

        [JsonIgnore]
        public bool Expandable { get; set; } = true;
    }
}
