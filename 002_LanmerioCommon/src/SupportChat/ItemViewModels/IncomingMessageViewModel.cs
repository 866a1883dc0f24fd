using Lanmerio.Common.SupportChat.Models;

namespace Lanmerio.Common.SupportChat.ItemViewModels;

/// <summary>
/// A message from the operator; an operator without a picture gets the default avatar.
/// </summary>
public class IncomingMessageViewModel : BaseMessageViewModel
{
    public IncomingMessageViewModel(CacheMessage message, MessageLayoutType layout) : base(message, layout)
    {
    }

    public string OperatorName => Message.OperatorName;

    public string OperatorImageUrl => string.IsNullOrEmpty(Message.OperatorImageUrl) ? "Default" : Message.OperatorImageUrl;
}
