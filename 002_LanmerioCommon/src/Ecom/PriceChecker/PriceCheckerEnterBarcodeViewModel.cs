/*
 * Backs a manual barcode entry screen. OnEnterBarcode accepts text only at lengths 6, 8 or 13 and
 * toggles CanCheckBarcode. OkClicked then looks up the stored Barcode through
 * PriceChecker.Validate while State shows Checking. A found product goes out through
 * ShowProductCommand, wrapped in a PriceCheckerProductViewModel.Parameter, and a miss fires
 * ShowErrorCommand; State then returns to Default.
 */
using System;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Navigation;

namespace Lanmerio.Common.Ecom.PriceChecker;

public class PriceCheckerEnterBarcodeViewModel : ScreenViewModel
{
    /// <summary>
    /// Input and Loading are aliases: Input has the same value as Default and Loading the same as
    /// Checking, so State cannot tell them apart and either name matches in comparisons.
    /// </summary>
    public enum VisualState
    {
        Default,
        Checking,
        Input = Default,
        Loading = Checking
    }

    private readonly PriceChecker _priceChecker;

    public UICommand<PriceCheckerProductViewModel.Parameter, PriceCheckerProductViewModel.Parameter>
        ShowProductCommand { get; } = new(p => p);

    public UICommand ShowErrorCommand { get; } = new();

    public UICommand DismissCommand { get; } = new();

    private string _barcode = string.Empty;
    private bool _canCheckBarcode;
    private VisualState _state;

    public PriceCheckerEnterBarcodeViewModel(
        PriceChecker priceChecker,
        IInfoMessageService infoMessageService)
    {
        _priceChecker = priceChecker;
    }

    public VisualState State
    {
        get => _state;
        private set
        {
            if(_state == value)
                return;
            _state = value;
            RaisePropertyChanged(nameof(State));
        }
    }

    public string Title => "Введите штрих-код с упаковки товара или ценника";

    public string Hint => "Номер состоит из 6-13 цифр";

    public string CheckPlaceholder => "Проверка штрих-кода...";

    public string ScanErrorText => "Штрих-код не найден";

    public string ReadyButtonTitle => "Готово";

    public string Barcode
    {
        get => _barcode;
        private set
        {
            if(String.Equals(_barcode, value, StringComparison.Ordinal))
                return;
            _barcode = value;
            RaisePropertyChanged(nameof(Barcode));
        }
    }

    public bool CanCheckBarcode
    {
        get => _canCheckBarcode;
        private set
        {
            if(_canCheckBarcode == value)
                return;
            _canCheckBarcode = value;
            RaisePropertyChanged(nameof(CanCheckBarcode));
        }
    }

    public void OnEnterBarcode(string? barcode)
    {
        // Only the length decides, and characters are not inspected: "12345678" (8) passes and
        // "1234567" (7) fails. An invalid entry leaves Barcode at its previous value but turns
        // CanCheckBarcode off.
        var valid = !string.IsNullOrWhiteSpace(barcode) && (barcode.Length == 6 || barcode.Length == 8 || barcode.Length == 13);
        if(valid)
            Barcode = barcode;
        CanCheckBarcode = valid;
   }

    public async Task OkClicked()
    {
        // Checking is set before the await so the view can show its loading state while Validate
        // runs.
        State = VisualState.Checking;
        var product = await _priceChecker.Validate(Barcode);
        if(product != null)
        {
            var parameter = new PriceCheckerProductViewModel.Parameter(product);
            ShowProductCommand.Trigger(parameter);
        }
        else
        {
            ShowErrorCommand.Trigger();
        }
        // Reached after either outcome, returning the screen to its input state.
        State = VisualState.Default;
    }

    public void Clear()
    {
        Barcode = string.Empty;
    }

    public void Dismiss()
    {
        DismissCommand.Trigger();
    }

    public override NavigationPossibilityType OnNavigateFrom()
    {
        // Refuses every navigation-away request, which leaves DismissCommand as this view model's
        // way to close.
        return NavigationPossibilityType.Impossible;
    }
}
