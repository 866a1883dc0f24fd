/*
 * Maps each filter item view model to a matching Android view and binds it, so one list adapter
 * can show mixed kinds of filters. The base adapter supplies the context and the view lifecycle
 * owner that every created view is built and bound with.
 */
using Android.Content;
using Android.Views;
using Lanmerio.Android.Common;
using Lanmerio.Android.Catalog.FilterItemViews;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Ecom.Search;
using Lanmerio.Common.Ecom.Search.FilterViewModels;
using System.Collections.Generic;

namespace Lanmerio.Android.Catalog.Search
{
    public class SearchFiltersListViewAdapter : VariableItemsListViewAdapter<SearchFiltersViewModel, BaseFilterItemViewModel>
    {
        public SearchFiltersListViewAdapter(Context context, SearchFiltersViewModel viewModel, ICollection<BaseFilterItemViewModel> itemViewModels, AndroidX.Lifecycle.ILifecycleOwner viewLifecycleOwner)
            : base(context, viewModel, itemViewModels, viewLifecycleOwner)
        {
        }

		/// <summary>
		/// Picks the view by the runtime type of the item. The cases are tested from top to bottom,
		/// so the first type that matches wins.
		/// </summary>
		protected override View GetViewFromType(ViewGroup container, BaseFilterItemViewModel itemViewModel)
		{
			switch (itemViewModel)
			{
				case CheckFilterItemViewModel checkFilter:
					{
						var view = new CheckFilterItemView(_context);
						// Each branch binds the new view to its item and to the adapter's
						// lifecycle owner before returning it.
						view.Bind(checkFilter, _viewLifecycleOwner);
						return view;
					}
                case RangeFilterItemViewModel rangeFilter:
                    {
                        var view = new RangeFilterItemView(_context);
                        view.Bind(rangeFilter, _viewLifecycleOwner);
                        return view;
                    }
                case MultiCheckFilterItemViewModel multiCheckFilter:
                    {
                        var view = new MulticheckFilterItemView(_context);
                        view.Bind(multiCheckFilter, _viewLifecycleOwner);
                        return view;
                    }
                case RadioFilterItemViewModel radioFilter:
                    {
                        var view = new RadioFilterItemView(_context);
                        view.Bind(radioFilter, _viewLifecycleOwner);
                        return view;
                    }
            }

			// An item of any other type gets a blank View instead of an exception. So does a null
			// item, because type patterns never match null.
			return new View(_context);
		}
	}
}
