/*
 * Supplies the sheet's fixed Russian labels and turns each button press into a close signal. For
 * write and call, a navigation request follows the close signal.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Navigation;

namespace Lanmerio.Common.Controls.ContactUs;

/// <summary>
/// Contact options sheet: write opens the feedback mail, call dials support; both close the sheet.
/// </summary>
public class ContactUsBottomSheetViewModel : ScreenViewModel
{
    private readonly INavigationService _navigationService;

    public ContactUsBottomSheetViewModel(INavigationService navigationService)
    {
        _navigationService = navigationService;
    }

    public string SheetTitle => "Связаться с нами";

    public string WriteButtonTitle => "Написать";

    public string CallButtonTitle => "Позвонить";

    /// <summary>
    /// Close, Write and Call all fire it; the view subscribes to it to hide the sheet.
    /// </summary>
    public UICommand CloseCommand { get; } = new();

    public void Close() => CloseCommand.Trigger();

    public void Write()
    {
        // Subscribers get the close signal synchronously, before the navigation call starts.
        CloseCommand.Trigger();
        _navigationService.WriteFeedback();
    }

    public void Call()
    {
        CloseCommand.Trigger();
        _navigationService.CallToLanmerioSupport();
    }
}
