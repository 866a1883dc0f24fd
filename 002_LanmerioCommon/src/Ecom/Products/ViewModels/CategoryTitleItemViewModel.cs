/*
 * Immutable list row holding a heading text and an integer position, both set at construction and
 * fixed afterwards.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;

namespace Lanmerio.Common.Ecom.Products.ViewModels
{
    public class CategoryTitleItemViewModel : BaseItemViewModel
    {
        public CategoryTitleItemViewModel(
            string title, int titlePosition)
        {
            Title = title;
            TitlePosition = titlePosition;
        }

        public string Title { get; }

        public int TitlePosition { get; }
    }
}
