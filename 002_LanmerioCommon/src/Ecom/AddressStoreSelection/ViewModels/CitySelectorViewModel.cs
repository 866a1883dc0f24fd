/*
 * Region picker dialog. It builds one CityItemViewModel per name, marks the preselected position
 * and tracks the chosen index. Save emits that index on ReturnCommand, then a dismiss signal.
 * Close emits only the dismiss signal. Both commands pass through Debounce(300).
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;
using System.Reactive;
using System.Reactive.Subjects;

namespace Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels;

public class CitySelectorViewModel : ScreenViewModel
{
    private int _selectedIndex;
    private readonly Subject<Unit> _dismissSubject = new();
    private readonly Subject<Result> _returnSubject = new();

    public CitySelectorViewModel(Parameter parameter)
    {
        // The index is stored as given. If it is out of range, no row is marked, but Save still
        // returns it unless the user picks a city.
        SelectedIndex = parameter.PreselectedPosition;
        Cities = parameter.Cities
                          .Select((x, index) => new CityItemViewModel(x, index == parameter.PreselectedPosition))
                          .ToArray();
    }

    private int SelectedIndex
    {
        get => _selectedIndex;
        set
        {
            if (_selectedIndex == value)
            {
                return;
            }

            _selectedIndex = value;
            RaisePropertyChanged(nameof(SelectedIndex));
        }
    }

    public string Title => "Укажите свой регион";
    public string SaveButtonText => "Выбрать";
    public bool SaveButtonEnabled => true;

    public IReadOnlyList<CityItemViewModel> Cities { get; }

    /// <summary>
    /// Each access wraps the subject in a new debounced observable.
    /// </summary>
    public IObservable<Result> ReturnCommand => _returnSubject.Debounce(300);
    public IObservable<Unit> DismissCommand => _dismissSubject.Debounce(300);

    /// <summary>
    /// SelectedIndex is updated before the rows are touched, so an out-of-range index throws on
    /// Cities[index] after the index has already changed.
    /// </summary>
    public void OnCitySelected(int index)
    {
        SelectedIndex = index;
        foreach (var city in Cities)
        {
            city.Selected = false;
        }

        Cities[index].Selected = true;
    }

    public void Save()
    {
        // The result is sent before the dismiss signal, so subscribers get the selection before
        // the dialog closes.
        _returnSubject.OnNext(new Result(SelectedIndex));
        _dismissSubject.OnNext(Unit.Default);
    }

    public void Close() => _dismissSubject.OnNext(Unit.Default);

    public sealed class Parameter
    {
        public IReadOnlyList<string> Cities { get; }
        public int PreselectedPosition { get; }

        public Parameter(IReadOnlyList<string> cities, int preselectedPosition)
        {
            Cities = cities;
            PreselectedPosition = preselectedPosition;
        }
    }

    public sealed class Result
    {
        /// <summary>
        /// The position indexes the Cities list given in Parameter.
        /// </summary>
        public Result(int selectedPosition) => SelectedPosition = selectedPosition;

        public int SelectedPosition { get; }
    }
}
