/*
 * Runs an address search screen. Edits to Address start suggestion queries limited to the region
 * FIAS list passed in. Picking a suggestion sets DeliveryAddress and a validation hint, and saving
 * publishes the chosen address through CloseCommand. Every user edit clears the previous choice
 * and suggestions. A value written back from a picked suggestion is recognised through
 * _lastSetAddress and skipped. SaveEnabled follows DeliveryAddress validity.
 */
using Lanmerio.Common.Addresses;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Common;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Base;

namespace Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels;

public class AddressSuggestionViewModel : ScreenViewModel
{
    private readonly SuggestAddressesUseCase _suggestAddressesUseCase;
    /// <summary>
    /// Shares its indexes with Suggestions, which OnAddressSuggestionSelected relies on.
    /// </summary>
    private List<DeliveryAddress> _addressSuggestionModels = new List<DeliveryAddress>();
    /// <summary>
    /// Holds text written by a suggestion pick, so the change pipeline ignores that one change. It
    /// is cleared by the next differing edit.
    /// </summary>
    private string? _lastSetAddress;
    private DeliveryAddress? _deliveryAddress;
    private readonly Subject<Unit> _saveSubject = new Subject<Unit>();
    private readonly Subject<Result> _closeSubject = new Subject<Result>();
    private VisualState _state;
    private string _address;
    private List<string> _regionFias;
    private string? _addressValidation;

    public AddressSuggestionViewModel(Parameter parameter, SuggestAddressesUseCase suggestAddressesUseCase)
    {
        _suggestAddressesUseCase = suggestAddressesUseCase;

        Address = parameter.OldAddress ?? string.Empty;
        RegionFias = parameter.SelectedRegionFias;

        // On each differing edit, the pending pick is dropped and suggestions are emptied. Text
        // shorter than three characters stops there without a search. For example, "ab" only
        // clears the list, while "abc" sets the prompt message and passes the query to
        // SuggestAddresses.
        this.OnPropertyChanges(x => x.Address)
            .Where(address => address != _lastSetAddress)
            .Do(_ => _lastSetAddress = null)
            .Do(address =>
            {
                DeliveryAddress = null;
                AddressSuggestionModels = new List<DeliveryAddress>();
                // Only fully empty text removes the validation message. Non-empty text shorter
                // than three characters keeps whatever message was there.
                if (address.Length == 0)
                {
                    AddressValidation = null;
                }
            })
            .Where(query => query.Length >= 3)
            .Do(_ => AddressValidation = "Выберите адрес")
            .PerformSamplingTask(SuggestAddresses)
            .Subscribe();

        // Repeated save taps pass through Debounce(300) before Save runs.
        _saveSubject
            .Debounce(300)
            .Subscribe(_ => Save());
    }

    private List<DeliveryAddress> AddressSuggestionModels
    {
        get => _addressSuggestionModels;
        set
        {
            // Lists are compared by reference, so any newly assigned list raises notifications,
            // including Suggestions.
            if (Equals(_addressSuggestionModels, value))
            {
                return;
            }

            _addressSuggestionModels = value;
            RaisePropertyChanged(nameof(Suggestions));
            RaisePropertyChanged(nameof(AddressSuggestionModels));
        }
    }

    private DeliveryAddress? DeliveryAddress
    {
        get => _deliveryAddress;
        set
        {
            if (Equals(_deliveryAddress, value))
            {
                return;
            }

            _deliveryAddress = value;
            // SaveEnabled is derived from this value, so it is notified together with it.
            RaisePropertyChanged(nameof(SaveEnabled));
            RaisePropertyChanged(nameof(DeliveryAddress));
        }
    }

    public VisualState State
    {
        get => _state;
        private set
        {
            if (_state == value)
            {
                return;
            }

            _state = value;
            RaisePropertyChanged(nameof(State));
        }
    }

    public string Address
    {
        get => _address;
        set
        {
            if (string.Equals(_address, value, StringComparison.Ordinal))
            {
                return;
            }

            _address = value;
            RaisePropertyChanged(nameof(Address));
        }
    }

    public List<string> RegionFias
    {
        get => _regionFias;
        set
        {
            if (Equals(_regionFias, value))
            {
                return;
            }

            _regionFias = value;
            RaisePropertyChanged(nameof(RegionFias));
        }
    }

    public string? AddressValidation
    {
        get => _addressValidation;
        private set
        {
            if (string.Equals(_addressValidation, value, StringComparison.Ordinal))
            {
                return;
            }

            _addressValidation = value;
            RaisePropertyChanged(nameof(AddressValidation));
        }
    }

    /// <summary>
    /// Rebuilt on each read in the same order as AddressSuggestionModels, so a position means the
    /// same entry in both.
    /// </summary>
    public IReadOnlyList<string> Suggestions => AddressSuggestionModels.Select(a => a.AddressLine).ToList();

    public bool SaveEnabled => DeliveryAddress?.IsValid ?? false;

    public IObservable<Result> CloseCommand => _closeSubject;
    
    public void OnAddressSuggestionSelected(int position)
    {
        // The chained assignment stores _lastSetAddress before Address changes. The pipeline then
        // sees a matching value and skips the reset that would clear the DeliveryAddress set next.
        Address = _lastSetAddress = Suggestions[position];
        DeliveryAddress = AddressSuggestionModels[position];

        if (DeliveryAddress.House == null)
        {
            AddressValidation = "Укажите номер дома";
            // Searches again with a trailing space, directly and not through the Address pipeline.
            // The picked address stays set, but SaveEnabled still depends on its IsValid.
            SuggestAddresses(Address + " ").SafeFireAndForget();
        }
        else if (DeliveryAddress.Coordinate == null)
        {
            AddressValidation = "Уточните адрес";
            SuggestAddresses(Address + " ").SafeFireAndForget();
        }
        else
        {
            AddressValidation = null;
        }
    }

    public void OnSaveClick() => _saveSubject.OnNext(Unit.Default);

    /// <summary>
    /// Reachable with no address only if the debounced save fires without a choice; that case
    /// throws here.
    /// </summary>
    private void Save()
    {
        if (DeliveryAddress == null)
        {
            throw new InvalidOperationException("Should not save is it's disabled");
        }

        _closeSubject.OnNext(new Result
        {
            SelectedHouseAddress = DeliveryAddress
        });
    }
    
    /// <summary>
    /// Marks the screen busy during the request. On failure the current suggestions are kept, and
    /// State returns to Default once the call completes either way.
    /// </summary>
    private async Task SuggestAddresses(string addressQuery)
    {
        State = VisualState.InProgress;

        var result = await _suggestAddressesUseCase.Execute(addressQuery,RegionFias);

        if (result.IsSuccess)
        {
            AddressSuggestionModels = result.Value;
        }

        State = VisualState.Default;
    }
    
    /// <summary>
    /// Input for the screen: the text to start with and the region FIAS identifiers passed to every
    /// suggestion query.
    /// </summary>
    public class Parameter
    {
        public Parameter(string? oldAddress, List<string> selectedRegionFias)
        {
            OldAddress = oldAddress;
            SelectedRegionFias = selectedRegionFias;
        }

        public string? OldAddress { get; set; }
        public List<string> SelectedRegionFias { get; set; }
    }

    /// <summary>
    /// Published through CloseCommand; SelectedHouseAddress is set to the chosen address.
    /// </summary>
    public class Result
    {
        public DeliveryAddress? SelectedHouseAddress { get; set; }
    }
}
