using Lanmerio.Common.Home;

namespace Lanmerio.Common.Ecom.Products.ViewModels
{
    /// <summary>
    /// Узел в дереве каталога товаров.
    /// </summary>
    public class SubCategoryItemViewModel: CategoryItemViewModel
    {
        /// <summary>
        /// Категория-родитель в дереве каталога.
        /// </summary>
        public Category Parent { get; }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="parent">Родительская категория в дереве каталога</param>
        public SubCategoryItemViewModel(Category category, Category parent = null) : base(category)
        {
            // Parent stays null for a node created without a parent, so callers must treat null as
            // a root-level node.
            this.Parent = parent;
        }
    }
}
