using Lanmerio.Common.SupportChat.Models;

namespace Lanmerio.Common.SupportChat.ItemViewModels;

/// <summary>
/// A chat row that shows a message of the chat history.
/// </summary>
public abstract class BaseCachedSupportChatItemViewModel : BaseSupportChatItemViewModel
{
    protected BaseCachedSupportChatItemViewModel(CacheMessage message)
    {
        Message = message;
    }

    public CacheMessage Message { get; }

    public string MessageId => Message.Id;
}
