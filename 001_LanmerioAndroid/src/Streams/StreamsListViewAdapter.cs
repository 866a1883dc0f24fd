/*
 * Supplies a ListView with rows built from a snapshot of the list view model's stream items,
 * choosing a title row or a banner row for each item. The items are copied once at construction,
 * so later collection changes need a new adapter. GetView builds a new row on every call instead
 * of reusing a recycled one.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Lanmerio.Common.Streams;
using AndroidX.Lifecycle;
using View = Android.Views.View;

namespace Lanmerio.Android.Streams;

public class StreamsListViewAdapter : BaseAdapter<StreamItemViewModel>
{
    private readonly List<StreamItemViewModel> _models;
    private readonly StreamListViewModel _streamListViewModel;
    private readonly Context _context;
    private readonly ILifecycleOwner _viewLifecycleOwner;

    public StreamsListViewAdapter(Context context, StreamListViewModel streamListViewModel, ILifecycleOwner viewLifecycleOwner)
    {
        // ToList copies the items, so Count and the indexer stay consistent even if the source
        // collection changes.
        _models = streamListViewModel.StreamItemViewModels.ToList();
        _context = context;
        _streamListViewModel = streamListViewModel;
        _viewLifecycleOwner = viewLifecycleOwner;
    }


    public override StreamItemViewModel this[int position]
    {
        get
        {
            return _models[position];
        }
    }

    public override int Count
    {
        get
        {
            return _models.Count;
        }
    }

    public override long GetItemId(int position)
    {
        // Ids equal positions, which are unique within this fixed snapshot.
        return position;
    }

    public override View GetView(int position, View? convertView, ViewGroup? container)
    {
        var item = _models[position];
        if (item != null)
        {
            // Any recycled convertView is replaced by a fresh row.
            convertView = GetViewFromType(item);

        }
        return convertView;
    }

    private View GetViewFromType(StreamItemViewModel streamItemViewModel)
    {
        // IsBlockTitle decides the row type; banner rows also get the list view model to report
        // clicks.
        return streamItemViewModel.IsBlockTitle
            ? new BlockTitleListItem(_context, streamItemViewModel)
            : new StreamListItem(_context, streamItemViewModel, _streamListViewModel);
    }
}
