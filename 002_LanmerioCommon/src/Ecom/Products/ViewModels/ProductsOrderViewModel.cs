/*
 * Runs a sort-order dialog: options arrive as ProductSortType values in a Parameter, are shown by
 * Name, and the chosen name is held in SelectedValue. Closing the dialog settles the caller's
 * completion source in Dispose. It gets the option matching the selected name when Apply was
 * pressed, and a failure otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.ProducModels;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Ecom.Products.ViewModels;

public class ProductsOrderViewModel : ScreenViewModel<ProductsOrderViewModel.Parameter>
{
    public UICommand CloseDialogCommand { get; } = new();
    
    /// <summary>
    /// Set only by ApplyButtonClick and read in Dispose to choose Success over Failure.
    /// </summary>
    private bool _apply;
    private ObservableRangeCollection<string> _orderOptions;
    private string _selectedValue;
    
    public ProductsOrderViewModel(BrokerToken token) : base(token)
    {
        // This is null when no current sort type is passed, so no option starts selected.
        SelectedValue = Argument.SelectedType?.Name;
        OrderOptions = new ObservableRangeCollection<string>(Argument.OrderOptions.Select(x => x.Name));
    }
    
    public string Title
    {
        get => "Сортировка";
    }

    public string ApplyButtonTitle
    {
        get => "Применить";
    }

    public ObservableRangeCollection<string> OrderOptions
    {
        get => _orderOptions;
        private set
        {
            if (Equals(_orderOptions, value))
                return;

            _orderOptions = value;
            RaisePropertyChanged();
        }
    }

    public string SelectedValue
    {
        get => _selectedValue;
        set
        {
            if (string.Equals(_selectedValue, value, StringComparison.Ordinal))
                return;

            _selectedValue = value;
            RaisePropertyChanged();
        }
    }
    
    public void ApplyButtonClick()
    {
        _apply = true;
        CloseDialogCommand.Trigger();
    }

    public void CloseButtonClick()
    {
        CloseDialogCommand.Trigger();
    }

    public override void Dispose()
    {
        base.Dispose();
        // The chosen name is mapped back to the first option with that Name, using ordinal string
        // equality. If no option matches, Success carries the default value. Without Apply, the
        // result is a Failure with the message "no result".
        Argument.TaskCompletionSource.TrySetResult(_apply ? Result.Success(Argument.OrderOptions.FirstOrDefault(x => x.Name == SelectedValue)) : Result.Failure<ProductSortType>("no result"));
    }

    public sealed class Parameter : BrokeredParameter<Result<ProductSortType>>
    {
        public ProductSortType SelectedType { get; }
        public List<ProductSortType> OrderOptions;
        
        public Parameter(ProductSortType selectedType, List<ProductSortType> orderOptions)
        {
            SelectedType = selectedType;
            OrderOptions = orderOptions;
        }
    }
}
