/*
 * Shows the rows handed in through Parameter and marks the tapped one as the only selected row. It
 * reports that row through ReturnCommand and then asks the view to close. Dismiss requests, from a
 * tap or from Close, reach subscribers only through Debounce(300).
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Subjects;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.Controls.ListPicker;

/// <summary>
/// Single-choice picker: tapping a row selects it, returns it and dismisses.
/// </summary>
public class ListPickerViewModel : ScreenViewModel
{
    private readonly Subject<Unit> _dismissSubject = new();
    private readonly Subject<Result> _returnSubject = new();

    public ListPickerViewModel(Parameter parameter)
    {
        Items = parameter.Items;
    }

    public string ScreenTitle => "Выберите значение";

    public IReadOnlyList<ListPickerItemViewModel> Items { get; }

    public IObservable<Result> ReturnCommand => _returnSubject;

    public IObservable<Unit> DismissCommand => _dismissSubject.Debounce(300);

    /// <summary>
    /// Keeps exactly one row selected, then publishes it before the dismiss.
    /// </summary>
    public void OnItemSelected(int position)
    {
        foreach (var item in Items)
        {
            item.Selected = false;
        }

        // An out-of-range position throws here, after every row has been cleared and before
        // anything is published.
        Items[position].Selected = true;
        // The choice is published before the dismiss signal, so subscribers receive it first.
        _returnSubject.OnNext(new Result(Items[position]));
        _dismissSubject.OnNext(Unit.Default);
    }

    public void Close() => _dismissSubject.OnNext(Unit.Default);

    public sealed class Parameter
    {
        public IReadOnlyList<ListPickerItemViewModel> Items { get; }

        public Parameter(IReadOnlyList<ListPickerItemViewModel> items)
        {
            Items = items;
        }
    }

    public sealed class Result
    {
        public Result(ListPickerItemViewModel selectedItem) => SelectedItem = selectedItem;

        public ListPickerItemViewModel SelectedItem { get; }
    }
}
