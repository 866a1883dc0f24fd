/*
 * Binds a one-of-many filter row to a product-filter or a search-filter item: the title, the row's
 * enabled state, the chosen item's name and a click that triggers the item's open command. Only
 * the product command takes the item view model as its argument. Bindings go into the caller's
 * disposable set, or through the lifecycle overload into one disposed at destroy.
 */
using System.Reactive.Disposables;
using Android.Content;
using Android.Views;
using AndroidX.Lifecycle;
using Lanmerio.Common.Ecom.Products.ViewModels.Filters;
using Lanmerio.Common.Ecom.Search;
using Lanmerio.Common.Ecom.Search.FilterViewModels;
using Lanmerio.Common.Extensions;
using EBind;

namespace Lanmerio.Android.Catalog.FilterItemViews
{
    /// <summary>
    /// A one-of-many filter: shows the chosen value; a click opens the item's choice screen.
    /// </summary>
    public class RadioFilterItemView : FilterItemView
    {
        public RadioFilterItemView(Context context) : base(context)
        {
            ValueView.Visibility = ViewStates.Visible;
        }

        public void Bind(ProductRadioFilterItemViewModel itemViewModel, ProductFiltersViewModel viewModel, CompositeDisposable disposables)
        {
            // With nothing chosen, the value text is set to null, which leaves the value line
            // blank.
            new EBinding
            {
                () => TitleView.Text == itemViewModel.Title,
                () => Enabled == !itemViewModel.Disabled,
                () => ValueView.Text == (itemViewModel.SelectedItem == null ? null : itemViewModel.SelectedItem.Name),
                { this, nameof(Click), () => itemViewModel.OpenRadioCheckCommand.Trigger(itemViewModel) }
            }.AddTo(disposables);
        }

        public void Bind(RadioFilterItemViewModel itemViewModel, SearchFiltersViewModel viewModel, CompositeDisposable disposables)
        {
            new EBinding
            {
                () => TitleView.Text == itemViewModel.Title,
                () => Enabled == !itemViewModel.Disabled,
                () => ValueView.Text == (itemViewModel.SelectedItem == null ? null : itemViewModel.SelectedItem.Name),
                { this, nameof(Click), () => itemViewModel.OpenRadioCommand.Trigger() }
            }.AddTo(disposables);
        }

        /// <summary>
        /// Null stands for the filters view model, which the search overload does not use.
        /// </summary>
        public void Bind(RadioFilterItemViewModel itemViewModel, ILifecycleOwner lifecycleOwner) =>
            BindFor(lifecycleOwner, disposables => Bind(itemViewModel, null, disposables));
    }
}
