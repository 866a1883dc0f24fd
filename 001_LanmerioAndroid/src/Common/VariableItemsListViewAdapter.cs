/*
 * ListView adapter base that serves item view models from a collection by position. Building each
 * row's view is left to the subclass, which also gets the parent view model, a context and a
 * lifecycle owner.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Lifecycle;

namespace Lanmerio.Android.Common;

public abstract class VariableItemsListViewAdapter<TViewModel, TItemViewModel> : BaseAdapter<TItemViewModel>
{
    protected readonly Context _context;

    protected readonly ILifecycleOwner _viewLifecycleOwner;

    protected ICollection<TItemViewModel> ItemViewModels { get; set; }

    protected TViewModel ViewModel { get; set; }

    public VariableItemsListViewAdapter(Context context, TViewModel viewModel, ICollection<TItemViewModel> itemViewModels, ILifecycleOwner viewLifecycleOwner)
    {
        _context = context;
        ViewModel = viewModel;
        ItemViewModels = itemViewModels;
        _viewLifecycleOwner = viewLifecycleOwner;
    }

    /// <summary>
    /// ElementAtOrDefault walks the collection when it is not a list, and returns default for
    /// positions out of range.
    /// </summary>
    public override TItemViewModel this[int position] => ItemViewModels.ElementAtOrDefault(position);

    public override int Count => ItemViewModels.Count;

    /// <summary>
    /// Ids are positions, so they change when items move.
    /// </summary>
    public override long GetItemId(int position) => position;

    public override View GetView(int position, View convertView, ViewGroup container)
    {
        var itemViewModel = ItemViewModels.ElementAtOrDefault(position);
        if (itemViewModel == null)
        {
            return new View(_context);
        }

        // convertView is not reused; each call builds a fresh view from the subclass.
        convertView = GetViewFromType(container, itemViewModel);

        return convertView;
    }

    protected abstract View GetViewFromType(ViewGroup container, TItemViewModel itemViewModel);
}
