/*
 * Wraps one product modification item for a picker row, exposing its name with a trailing colon,
 * its current value text and a warning flag. The flag is true only while an outside stream reports
 * that not all modifications are selected and this item itself has no value. Both a change of the
 * item's value and a push from that stream re-raise the dependent properties so bindings refresh.
 */
namespace Lanmerio.Common.Ecom.Products.Modifications;

using System;
using Base;
using Lanmerio.Common.Extensions;

public class ModificationPickerViewModel : BaseItemViewModel
{
    private bool _isNotAllModsWarningEnabled;

    public Action<ProductModificationItemViewModel, ModificationValueViewModel> WriteSelected { get; }
    public ProductModificationItemViewModel ModificationItem { get; }
    public bool IsNotSelectedWarningEnabled => _isNotAllModsWarningEnabled && !ModificationItem.IsValueSelected;
    public string ModificationName => ModificationItem.Modification.Name + ":";
    public string ModificationValue => ModificationItem.ModificationValue;

    public ModificationPickerViewModel(Action<ProductModificationItemViewModel, ModificationValueViewModel> writeSelected, ProductModificationItemViewModel modificationItemVm, IObservable<bool> isNotAllModsSelectedObservable)
    {
        WriteSelected = writeSelected;
        ModificationItem = modificationItemVm;

        // A value change can flip IsValueSelected, so the warning flag is raised together with the
        // value; this subscription is tied to Disposables.
        modificationItemVm.OnPropertyChanges(x => x.ModificationValue)
            .Subscribe(_ =>
            {
                RaisePropertyChanged(nameof(ModificationValue));
                RaisePropertyChanged(nameof(IsNotSelectedWarningEnabled));
            })
            .AddTo(Disposables);

        // Caches the latest pushed value because IsNotSelectedWarningEnabled is computed on each
        // read.
        isNotAllModsSelectedObservable.Subscribe(isNotAllModsSelected =>
            {
                _isNotAllModsWarningEnabled = isNotAllModsSelected;
                RaisePropertyChanged(nameof(IsNotSelectedWarningEnabled));
            });
    }
}
