/*
 * Wraps the view that the base bottom sheet creates in a NestedScrollView so tall content can
 * scroll inside the sheet, and exposes that wrapper to subclasses through ScrollView.
 */
using Android.OS;
using Android.Views;
using AndroidX.Core.Widget;

namespace Lanmerio.Android.Base
{
    /// <summary>
    /// Шторка смахивания с поддержкой вертикальной прокрутки
    /// </summary>
    public abstract class ScrollableBottomSheet : BaseBottomSheetDialogFragment
    {
        /// <summary>
        /// Контейнер контента визуальных компонентов
        /// </summary>
        protected NestedScrollView ScrollView { get; private set; }

        /// <inheritdoc/>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            var scrollView = new NestedScrollView(RequireContext());
            scrollView.AddView(view);
            ScrollView = scrollView;
            // The wrapper, not the inflated view, becomes the fragment's root view.
            return scrollView;
        }
    }
}
