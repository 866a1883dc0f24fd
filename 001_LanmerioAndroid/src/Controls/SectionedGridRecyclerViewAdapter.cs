/*
 * Wraps another RecyclerView adapter and inserts section header rows among its items for a grid.
 * SetSections sorts the headers by the base position they come before and works out where each
 * header sits in the combined list. PositionToSectionedPosition and SectionedPositionToPosition
 * convert between base and combined positions. Binding, view types, item ids and the forwarded
 * change notifications all go through these conversions. The constructor installs a span-size
 * lookup so that every header fills a whole grid row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Object = Java.Lang.Object;
using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace Lanmerio.Android.Controls
{
    public class SectionedGridRecyclerViewAdapter: RecyclerView.Adapter
    {
        private readonly Context mContext;
        private const int SECTION_TYPE = 0;

        /// <summary>
        /// When false, ItemCount reports zero. It is refreshed from the base adapter's count on
        /// change and insert notifications but not on removals.
        /// </summary>
        private bool mValid = true;
        private readonly int mSectionResourceId;
        private readonly int mTextResourceId;
        private LayoutInflater mLayoutInflater;

        private readonly RecyclerView.Adapter mBaseAdapter;
        private readonly RecyclerView mRecyclerView;
        private readonly List<GridSection> mSections = new List<GridSection>();

        public SectionedGridRecyclerViewAdapter(Context context, int sectionResourceId, int textResourceId, RecyclerView recyclerView, RecyclerView.Adapter baseAdapter)
        {
            mLayoutInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            mSectionResourceId = sectionResourceId;
            mTextResourceId = textResourceId;
            mBaseAdapter = baseAdapter;
            mContext = context;
            mRecyclerView = recyclerView;
            // Forwards base adapter notifications after moving their start positions into combined
            // positions, so the RecyclerView sees indexes that include headers.
            var dataSetObserver = new SectionedGridDataObserver();
            dataSetObserver.Changed += (sender, args) =>
            {
                mValid = mBaseAdapter.ItemCount > 0;
                NotifyDataSetChanged();
            };

            dataSetObserver.ItemRangeChanged += (sender, args) =>
            {
                mValid = mBaseAdapter.ItemCount > 0;
                // Example: headers before base items 0 and 3 sit at combined 0 and 4. A base
                // change at 3 counts two sections with FirstPosition ≤ 3, so it is raised at 5.
                NotifyItemRangeChanged(PositionToSectionedPosition(args.PositionStart), args.ItemCount);
            };

            dataSetObserver.ItemRangeInserted += (sender, args) =>
            {
                mValid = mBaseAdapter.ItemCount > 0;
                NotifyItemRangeInserted(PositionToSectionedPosition(args.PositionStart), args.ItemCount);
            };

            dataSetObserver.ItemRangeRemoved += (sender, args) => 
            {
                NotifyItemRangeRemoved(PositionToSectionedPosition(args.PositionStart), args.ItemCount);
            };

            mBaseAdapter.RegisterAdapterDataObserver(dataSetObserver);

            // The RecyclerView must already have a GridLayoutManager, or this cast fails. The
            // lookup calls back into IsSectionHeaderPosition.
            var layoutManager = (GridLayoutManager)mRecyclerView.GetLayoutManager();
            layoutManager.SetSpanSizeLookup(new SectionedGridSpanSizeLookup(layoutManager,
                                                                            IsSectionHeaderPosition));
        }

        /// <summary>
        /// Linear scan over all sections on every call, including each bind, view-type and
        /// span-size query.
        /// </summary>
        public bool IsSectionHeaderPosition(int position)
        {
            return mSections.Any(x => x.SectionedPosition == position);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == SECTION_TYPE)
            {
                var layoutInflater = LayoutInflater.From(mContext);
                var view = layoutInflater.Inflate(mSectionResourceId, parent, false);
                return new SectionViewHolder(view, mTextResourceId);
            }

            // Subtracting one undoes the shift applied in GetItemViewType.
            return mBaseAdapter.OnCreateViewHolder(parent, viewType - 1);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            // Header holders are always SectionViewHolder, because GetItemViewType returns
            // SECTION_TYPE for exactly these positions.
            if (IsSectionHeaderPosition(position))
            {
                ((SectionViewHolder)viewHolder).Title.Text = mSections.First(x => x.SectionedPosition == position).Title;
            }
            else
            {
                mBaseAdapter.OnBindViewHolder(viewHolder, SectionedPositionToPosition(position));
            }
        }

        public override int GetItemViewType(int position)
        {
            // Base view types are shifted up by one so none can collide with the header type 0.
            return IsSectionHeaderPosition(position)
                ? SECTION_TYPE
                : mBaseAdapter.GetItemViewType(SectionedPositionToPosition(position)) + 1;
        }

        public override long GetItemId(int position)
        {
            // Header ids count down from int.MaxValue, so the header at position 4 gets 2147483643
            // and each header gets a distinct id.
            return IsSectionHeaderPosition(position)
                    ? int.MaxValue - position
                    : mBaseAdapter.GetItemId(SectionedPositionToPosition(position));
        }

        public override int ItemCount => mValid ? mBaseAdapter.ItemCount + mSections.Count : 0;

        public void SetSections(GridSection[] sections)
        {
            // When the count, titles and first positions all match pairwise, the full refresh is
            // skipped.
            var same = true;
            if (sections.Length == mSections.Count)
            {
                for (int i = 0; i < mSections.Count; i++)
                {
                    var current = mSections[i];
                    var compare = sections[i];
                    if (compare.Title != current.Title || compare.FirstPosition != current.FirstPosition)
                    {
                        same = false;
                        break;
                    }
                }
            } else {
                same = false;
            }

            if (same)
            {
                return;
            }

            mSections.Clear();

            // Sorts the caller's array in place by the base position each header comes before.
            Array.Sort(sections, (o, o1) => 
            {
                if (o.FirstPosition == o1.FirstPosition)
                    return 0;
                return o.FirstPosition < o1.FirstPosition ? -1 : 1;
            });

            var offset = 0; // offset positions for the headers we're adding
            foreach (var section in sections)
            {
                // Example: FirstPositions 0, 3 and 7 give sectioned positions 0, 4 and 9.
                section.SectionedPosition = section.FirstPosition + offset;
                mSections.Add(section);
                offset++;
            }

            NotifyDataSetChanged();
        }

        public int PositionToSectionedPosition(int position)
        {
            // TakeWhile depends on mSections being sorted ascending, which SetSections guarantees.
            var sectionsCount = mSections.TakeWhile(section => section.FirstPosition <= position).Count();
            return position + sectionsCount;
        }

        public int SectionedPositionToPosition(int sectionedPosition)
        {
            if (IsSectionHeaderPosition(sectionedPosition))
            {
                // Headers have no base position, so the result is NoPosition.
                return RecyclerView.NoPosition;
            }

            // Example: headers at 0 and 4 and combined position 5 give an offset of −2, so the
            // base position is 3.
            var offset = 0;
            foreach (var section in mSections)
            {
                if (section.SectionedPosition > sectionedPosition)
                {
                    break;
                }
                --offset;
            }
            return sectionedPosition + offset;
        }
    }

    /// <summary>
    /// GridLayoutManager.SpanSizeLookup
    /// </summary>
    public class SectionedGridSpanSizeLookup : GridLayoutManager.SpanSizeLookup
    {
        private GridLayoutManager _gridLayoutManager;
        private Func<int, bool> _isSectionHeaderPosition;

        public SectionedGridSpanSizeLookup(GridLayoutManager gridLayoutManager, Func<int, bool> isSectionHeaderPosition)
        {
            _gridLayoutManager = gridLayoutManager;
            _isSectionHeaderPosition = isSectionHeaderPosition;
        }

        public override int GetSpanSize(int position)
        {
            // Headers span every column; ordinary items take one.
            return _isSectionHeaderPosition(position)
                    ? _gridLayoutManager.SpanCount
                    : 1;
        }
    }
}
