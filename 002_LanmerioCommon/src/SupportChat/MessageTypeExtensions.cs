/*
 * Translates a chat message type into the matching websocket content type. Any value without a
 * counterpart falls to Unknown instead of throwing.
 */
using Lanmerio.Common.SupportChat.DTO;

namespace Lanmerio.Common.SupportChat;

public static class MessageTypeExtensions
{
    public static WSDataContentType ToWSDataContentType(this MessageType messageType)
    {
        return messageType switch
        {
            MessageType.Text => WSDataContentType.Text,
            MessageType.Image => WSDataContentType.Image,
            MessageType.File => WSDataContentType.File,
            MessageType.Location => WSDataContentType.Location,
            _ => WSDataContentType.Unknown,
        };
    }
}
