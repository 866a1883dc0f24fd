using Lanmerio.Common.Base;

namespace Lanmerio.Common.SupportChat.ItemViewModels;

/// <summary>
/// Quick reply button offered by the chat; tapping it sends its text.
/// </summary>
public class MacroItemViewModel : BaseItemViewModel
{
    public MacroItemViewModel(string macroText)
    {
        MacroText = macroText;
    }

    public string MacroText { get; }
}
