/*
 * Runs a filter dialog: the caller passes filter items and a completion source in a Parameter, the
 * user toggles items, and closing the dialog settles that source. Apply and Close both only
 * trigger CloseDialogCommand. The result is built in Dispose, where the _apply flag set by Apply
 * decides between the selected codes and None.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Ecom.Products.ViewModels;

public class ProductsFilterViewModel : ScreenViewModel<ProductsFilterViewModel.Parameter>
{
    private readonly Subject<Unit> _onRetry = new();

    /// <summary>
    /// Set only by ApplyButtonClick and read in Dispose. It stays false when the dialog is closed
    /// any other way, so the caller then gets None.
    /// </summary>
    private bool _apply;
    private ObservableRangeCollection<ProductsFilterItemViewModel> _filterOptions;

    public enum VisualState
    {
        Default,
        InProgress,
        Error
    }

    public UICommand CloseDialogCommand { get; } = new();

    public ProductsFilterViewModel(BrokerToken brokerToken) : base(brokerToken)
    {
        FilterOptions = new ObservableRangeCollection<ProductsFilterItemViewModel>(Argument.FilterOptions);
    }

    public string Title
    {
        get => "Фильтр";
    }

    public string ApplyButtonTitle
    {
        get => "Применить";
    }

    public string ClearButtonTitle
    {
        get => "Очистить фильтр";
    }

    public string CloseButtonTitle
    {
        get => "Закрыть";
    }

    public ObservableRangeCollection<ProductsFilterItemViewModel> FilterOptions
    {
        get => _filterOptions;
        private set
        {
            if (Equals(_filterOptions, value))
                return;

            _filterOptions = value;
            RaisePropertyChanged();
        }
    }

    public void ApplyButtonClick()
    {
        _apply = true;
        CloseDialogCommand.Trigger();
    }

    public void ClearButtonClick()
    {
        // This only clears the Selected flags. The dialog stays open and nothing is reported to
        // the caller until Apply is pressed.
        FilterOptions.ToList().ForEach(x => x.Selected = false);
    }

    public void CloseButtonClick()
    {
        CloseDialogCommand.Trigger();
    }

    public override void Dispose()
    {
        base.Dispose();
        // Example: with items A (selected), B and C (selected), pressing Apply gives Maybe of [A's
        // code, C's code] in collection order, while pressing Close gives None.
        var result = _apply
            ? Maybe<List<string>>.From(FilterOptions.Where(x => x.Selected).Select(x => x.Code).ToList())
            : Maybe<List<string>>.None;

        // TrySetResult is used rather than SetResult, so a source that is already settled is left
        // as it is and no exception is thrown.
        Argument.TaskCompletionSource.TrySetResult(result);
    }

    public sealed class Parameter : BrokeredParameter<Maybe<List<string>>>
    {
        public Parameter(ProductsToLoad loadType, string code, List<ProductsFilterItemViewModel> filterOptions)
        {
            LoadType = loadType;
            Code = code;
            FilterOptions = filterOptions;
        }

        public ProductsToLoad LoadType { get; }

        public string Code { get; }

        public List<ProductsFilterItemViewModel> FilterOptions { get; }
    }
}
