using Lanmerio.Common.SupportChat.Models;

namespace Lanmerio.Common.SupportChat.ItemViewModels;

/// <summary>
/// A message bubble: text, time, optional attachment and its place in a run of messages.
/// </summary>
public abstract class BaseMessageViewModel : BaseCachedSupportChatItemViewModel
{
    public const string LoadingImageText = "Загрузка изображения ";
    public const string CantDisplayImageText = "Не удалось загрузить изображение ";

    private MessageLayoutType _layout;

    protected BaseMessageViewModel(CacheMessage message, MessageLayoutType layout) : base(message)
    {
        _layout = layout;
    }

    public MessageLayoutType Layout
    {
        get => _layout;
        set
        {
            if (_layout == value)
            {
                return;
            }

            _layout = value;
            RaisePropertyChanged(nameof(Layout));
        }
    }

    public string MessageText => Message.Text;

    public string MessageTime => Message.SendTime.ToLocalTime().ToString("HH:mm");

    public string AttachmentUrl => Message.AttachmentUrl;

    public bool IsImage => Message.MessageType == MessageType.Image;

    /// <summary>
    /// The message changed in the history (e.g. its delivery state): the bound values are raised
    /// again.
    /// </summary>
    public virtual void OnMessageUpdated()
    {
        RaisePropertyChanged(nameof(MessageText));
        RaisePropertyChanged(nameof(AttachmentUrl));
        RaisePropertyChanged(nameof(IsImage));
    }
}
