/*
 * Read-only item view model whose title and integer position are set once by the constructor and
 * never change afterwards.
 */
#region

using Lanmerio.Common.Base;

#endregion

namespace Lanmerio.Common.Profile
{
    public class CategoryTitleItemViewModel : BaseItemViewModel
    {
        public CategoryTitleItemViewModel(string title, int titlePosition)
            => (Title, TitlePosition) = (title, titlePosition);

        public string Title { get; }
        public int TitlePosition { get; }
    }
}
