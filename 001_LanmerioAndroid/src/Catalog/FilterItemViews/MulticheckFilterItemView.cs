/*
 * Binds a several-of-many filter row to a product-filter or a search-filter item: the title, the
 * row's enabled state, the chosen names joined into one line, and a click that triggers the item's
 * open command. The product command takes the item view model as its argument; the search command
 * takes none. Bindings go into the caller's disposable set or, through the lifecycle overload,
 * into one that ends at destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Android.Content;
using Android.Views;
using AndroidX.Lifecycle;
using Lanmerio.Common.Ecom.Products.ViewModels.Filters;
using Lanmerio.Common.Ecom.Search;
using Lanmerio.Common.Ecom.Search.FilterViewModels;
using Lanmerio.Common.Ecom.ProducModels.Filters;
using Lanmerio.Common.Ecom.Search.Models;
using Lanmerio.Common.Extensions;
using EBind;

namespace Lanmerio.Android.Catalog.FilterItemViews
{
    /// <summary>
    /// A several-of-many filter: shows the chosen values; a click opens the item's choice screen.
    /// </summary>
    public class MulticheckFilterItemView : FilterItemView
    {
        public MulticheckFilterItemView(Context context) : base(context)
        {
            ValueView.Visibility = ViewStates.Visible;
        }

        public void Bind(ProductMultiCheckFilterItemViewModel itemViewModel, ProductFiltersViewModel viewModel, CompositeDisposable disposables)
        {
            // Enabled is bound on the whole row, so a disabled filter stops reacting to clicks.
            new EBinding
            {
                () => TitleView.Text == itemViewModel.Title,
                () => Enabled == !itemViewModel.Disabled,
                () => ValueView.Text == JoinNames(itemViewModel.SelectedItems),
                { this, nameof(Click), () => itemViewModel.OpenMultiCheckCommand.Trigger(itemViewModel) }
            }.AddTo(disposables);
        }

        public void Bind(MultiCheckFilterItemViewModel itemViewModel, SearchFiltersViewModel viewModel, CompositeDisposable disposables)
        {
            new EBinding
            {
                () => TitleView.Text == itemViewModel.Title,
                () => Enabled == !itemViewModel.Disabled,
                () => ValueView.Text == JoinNames(itemViewModel.SelectedItems),
                { this, nameof(Click), () => itemViewModel.OpenMulticheckCommand.Trigger() }
            }.AddTo(disposables);
        }

        public void Bind(MultiCheckFilterItemViewModel itemViewModel, ILifecycleOwner lifecycleOwner) =>
            BindFor(lifecycleOwner, disposables => Bind(itemViewModel, null, disposables));

        /// <summary>
        /// Joins the chosen names with a comma and a space: Red and Blue give "Red, Blue", and no
        /// choice gives an empty string.
        /// </summary>
        private static string JoinNames(List<ProductFilterMultiItem> items) => string.Join(", ", items.Select(i => i.Name));

        private static string JoinNames(List<SearchFilterMultiItem> items) => string.Join(", ", items.Select(i => i.Name));
    }
}
