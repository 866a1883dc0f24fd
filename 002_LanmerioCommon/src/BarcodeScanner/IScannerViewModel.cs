using System.Threading.Tasks;

namespace Lanmerio.Common.BarcodeScanner;

/// <summary>
/// A screen that takes barcodes from the camera scanner.
/// </summary>
public interface IScannerViewModel
{
    /// <summary>
    /// While false the scanner view stops decoding frames.
    /// </summary>
    bool ScannerAnalysisEnabled { get; }

    Task OnBarcodeResult(string barcode);

    void OnDialogErrorOkClicked();
}
