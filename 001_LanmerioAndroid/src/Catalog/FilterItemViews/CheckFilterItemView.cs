/*
 * Binds an on/off filter row to either a product-filter item or a search-filter item, showing
 * title, enabled state and check state through EBinding. The bindings go into a disposable set
 * owned by the caller, or, through the lifecycle overload, into one that is disposed when the
 * owner is destroyed.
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
    /// An on/off filter: the check box follows the item's IsChecked both ways.
    /// </summary>
    public class CheckFilterItemView : FilterItemView
    {
        public CheckFilterItemView(Context context) : base(context)
        {
            // The base constructor hides every control, so each row kind shows only its own.
            CheckView.Visibility = ViewStates.Visible;
        }

        public void Bind(ProductCheckFilterItemViewModel itemViewModel, ProductFiltersViewModel viewModel, CompositeDisposable disposables)
        {
            new EBinding
            {
                () => TitleView.Text == itemViewModel.Title,
                () => CheckView.Enabled == !itemViewModel.Disabled,
                () => CheckView.Checked == itemViewModel.IsChecked
            }.AddTo(disposables);
        }

        public void Bind(CheckFilterItemViewModel itemViewModel, SearchFiltersViewModel viewModel, CompositeDisposable disposables)
        {
            new EBinding
            {
                () => TitleView.Text == itemViewModel.Title,
                () => CheckView.Enabled == !itemViewModel.Disabled,
                () => CheckView.Checked == itemViewModel.IsChecked
            }.AddTo(disposables);
        }

        /// <summary>
        /// Passes null for the filters view model, which the search overload never reads.
        /// </summary>
        public void Bind(CheckFilterItemViewModel itemViewModel, ILifecycleOwner lifecycleOwner) =>
            BindFor(lifecycleOwner, disposables => Bind(itemViewModel, null, disposables));
    }
}
