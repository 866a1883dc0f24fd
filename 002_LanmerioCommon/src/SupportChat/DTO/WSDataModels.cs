/*
 * Enums for the chat socket protocol: the content type of a data payload, and the kind of event a
 * socket message carries. EnumMember strings are the values matched on the wire, so they must stay
 * exactly as the server sends them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.Serialization;
using Lanmerio.Common.SupportChat.ItemViewModels;

namespace Lanmerio.Common.SupportChat.DTO
{
    public enum WSDataContentType
    {
        [EnumMember(Value = "unknown")]
        Unknown,
        [EnumMember(Value = "text")]
        Text,
        [EnumMember(Value = "buttons")]
        Buttons,
        [EnumMember(Value = "file")]
        File,
        [EnumMember(Value = "image")]
        Image,
        [EnumMember(Value = "location")]
        Location,
        [EnumMember(Value = "operator_info")]
        OperatorInfo,
    }
}

namespace Lanmerio.Common.SupportChat
{
    /// <summary>
    /// Unknown has no EnumMember string and is the zero value, so it is what an unset field holds.
    /// </summary>
    public enum WSMessageEventType
    {
        Unknown,
        /// <summary>
        /// This string is a Pusher protocol event name; the others are chat-specific events.
        /// </summary>
        [EnumMember(Value = "pusher_internal:subscription_succeeded")]
        ConnectionSucceeded,
        [EnumMember(Value = "new_message")]
        NewMessage,
        [EnumMember(Value = "new_message.from_queue")]
        NewMessageFromQueue,
        [EnumMember(Value = "response.from_beesender")]
        MessageReceived,
    }
}
