using CSharpFunctionalExtensions;
using System.Collections.Generic;
using System.ComponentModel;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Ecom.Products.ViewModels.Filters;
using Lanmerio.Common.Common.Binding;

namespace Lanmerio.Common.Ecom.Products;

/// <summary>
/// Contract for a filter list view model. Filter items report changes through OnFilterChanged, and
/// multi-check and radio filters open through the two commands. Because it implements
/// INotifyPropertyChanged, bindings can follow IsWaitingForResponse.
/// </summary>
public interface IProductFilterObserver : INotifyPropertyChanged
{
    bool IsWaitingForResponse { get; }

    void OnFilterChanged(BaseProductFilterItemViewModel filter);

    UICommand<ProductMultiCheckFilterItemViewModel> OpenMultiCheckCommand { get; }

    UICommand<ProductRadioFilterItemViewModel> OpenRadioCheckCommand { get; }

    IReadOnlyList<BaseProductFilterItemViewModel> Filters { get; }
}
