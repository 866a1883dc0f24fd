/*
 * Binds a from-to filter row to a product-filter or a search-filter item. EBinding carries the
 * title, the enabled state of both inputs and their texts. Apply hooks call the item's min or max
 * apply method once an input is finished. BindApply subscribes to the input's editor action and
 * focus change and returns one disposable for both. That disposable joins the other bindings in
 * the caller's set, or in one disposed at destroy through the lifecycle overload.
 */
using System;
using System.Reactive.Disposables;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Lifecycle;
using Lanmerio.Common.Ecom.Products.ViewModels.Filters;
using Lanmerio.Common.Ecom.Search;
using Lanmerio.Common.Ecom.Search.FilterViewModels;
using Lanmerio.Common.Extensions;
using EBind;

namespace Lanmerio.Android.Catalog.FilterItemViews
{
    /// <summary>
    /// A from-to filter: the two inputs follow the item's texts both ways, and a finished input
    /// (keyboard action or focus leaving it) applies its value.
    /// </summary>
    public class RangeFilterItemView : FilterItemView
    {
        public RangeFilterItemView(Context context) : base(context)
        {
            MinInput.Visibility = ViewStates.Visible;
            MaxInput.Visibility = ViewStates.Visible;
        }

        public void Bind(ProductRangeFilterItemViewModel itemViewModel, ProductFiltersViewModel viewModel, CompositeDisposable disposables)
        {
            new EBinding
            {
                () => TitleView.Text == itemViewModel.Title,
                () => MinInput.Enabled == !itemViewModel.Disabled,
                () => MaxInput.Enabled == !itemViewModel.Disabled,
                () => MinInput.Text == itemViewModel.SelectedMinText,
                () => MaxInput.Text == itemViewModel.SelectedMaxText
            }.AddTo(disposables);
            // Each input has its own hook, so finishing the min field applies only the min text.
            BindApply(MinInput, () => itemViewModel.ApplyMinTextValue()).AddTo(disposables);
            BindApply(MaxInput, () => itemViewModel.ApplyMaxTextValue()).AddTo(disposables);
        }

        public void Bind(RangeFilterItemViewModel itemViewModel, SearchFiltersViewModel viewModel, CompositeDisposable disposables)
        {
            new EBinding
            {
                () => TitleView.Text == itemViewModel.Title,
                () => MinInput.Enabled == !itemViewModel.Disabled,
                () => MaxInput.Enabled == !itemViewModel.Disabled,
                () => MinInput.Text == itemViewModel.SelectedMinText,
                () => MaxInput.Text == itemViewModel.SelectedMaxText
            }.AddTo(disposables);
            BindApply(MinInput, itemViewModel.ApplyMinTextValue).AddTo(disposables);
            BindApply(MaxInput, itemViewModel.ApplyMaxTextValue).AddTo(disposables);
        }

        public void Bind(RangeFilterItemViewModel itemViewModel, ILifecycleOwner lifecycleOwner) =>
            BindFor(lifecycleOwner, disposables => Bind(itemViewModel, null, disposables));

        private static IDisposable BindApply(EditText input, Action apply)
        {
            var editorAction = new DisposableDelegate<EventHandler<TextView.EditorActionEventArgs>>(
                (_, e) =>
                {
                    // Leaving the action unhandled lets the platform still run its default step.
                    // If that step moves focus away, the focus handler applies again, so apply
                    // must cope with being called twice for one edit.
                    e.Handled = false;
                    apply();
                },
                h => input.EditorAction -= h);
            input.EditorAction += editorAction;

            var focusChange = new DisposableDelegate<EventHandler<View.FocusChangeEventArgs>>(
                (_, e) =>
                {
                    // Only losing focus applies; gaining it does nothing.
                    if (!e.HasFocus)
                        apply();
                },
                h => input.FocusChange -= h);
            input.FocusChange += focusChange;

            // Disposing the result detaches both handlers from the input together.
            return new CompositeDisposable(editorAction, focusChange);
        }
    }
}
