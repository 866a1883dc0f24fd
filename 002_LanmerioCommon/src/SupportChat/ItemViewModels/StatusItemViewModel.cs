namespace Lanmerio.Common.SupportChat.ItemViewModels;

/// <summary>
/// System line of the chat.
/// </summary>
public class StatusItemViewModel : BaseSupportChatItemViewModel
{
    public string Status => "Оператор подключился к чату";
}
