using Lanmerio.Common.Base;

namespace Lanmerio.Common.SupportChat.ItemViewModels;

/// <summary>
/// Any row of the chat list: a message, a date header or a status line.
/// </summary>
public abstract class BaseSupportChatItemViewModel : BaseItemViewModel
{
}
