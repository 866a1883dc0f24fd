/*
 * Makes a list appear to repeat without end once it holds MinItemsForEndless items or more. It
 * reports int.MaxValue items, starts scrolled to the middle and maps each adapter position back
 * onto the data.
 */
using Android.Views;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;

namespace Lanmerio.Android.Common.UiUtils
{
    public class EndlessRecyclerAdapter<T> : ObservableRecyclerAdapter<T, CachingViewHolder>
    {
        public int MinItemsForEndless { get; set; } = 2;

        public int FirstItemAdapterPosition =>
            EndlessEnabled ? int.MaxValue / 2 : 0;

        /// <summary>
        /// A null DataSource compares false, so endless mode is off and ItemCount is 0.
        /// </summary>
        private bool EndlessEnabled =>
            DataSource?.Count >= MinItemsForEndless;

        public override int ItemCount =>
            EndlessEnabled ? int.MaxValue : DataSource?.Count ?? 0;

        public override void OnAttachedToRecyclerView(RecyclerView recyclerView)
        {
            base.OnAttachedToRecyclerView(recyclerView);
            recyclerView.ScrollToPosition(FirstItemAdapterPosition);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var realPosition = RealPosition(position);
            base.OnBindViewHolder(holder, realPosition);
        }

        public int RealPosition(int adapterPosition)
        {
            if (!EndlessEnabled)
            {
                return adapterPosition;
            }
            // Example with 4 items: the start position 1073741823 leaves remainder 3, so it maps
            // to 0; the next position maps to 1 and the previous one to 3.
            var relativePosition = adapterPosition % DataSource.Count - FirstItemAdapterPosition % DataSource.Count;
            if (relativePosition < 0)
            {
                return DataSource.Count + relativePosition;
            }
            return relativePosition;
        }
    }
}
