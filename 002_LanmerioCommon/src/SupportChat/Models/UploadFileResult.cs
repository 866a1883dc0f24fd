namespace Lanmerio.Common.SupportChat.Models;

/// <summary>
/// An uploaded chat attachment: where it lies and how the chat shows it.
/// </summary>
public class UploadFileResult
{
    public UploadFileResult(string url, MessageType messageType)
    {
        Url = url;
        MessageType = messageType;
    }

    public string Url { get; }

    public MessageType MessageType { get; }
}
