/*
 * Enums for support-chat messages: content kind, delivery status and direction. Each EnumMember
 * value is the string used when the enum is serialized, so renaming a member keeps its wire value,
 * while changing the string changes what gets written and read.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.Runtime.Serialization;

namespace Lanmerio.Common.SupportChat;

public enum MessageType
{
    [EnumMember(Value = "text")]
    Text,
    [EnumMember(Value = "image")]
    Image,
    [EnumMember(Value = "file")]
    File,
    [EnumMember(Value = "location")]
    Location
}

public enum MessageStatusType
{
    [EnumMember(Value = "sent")]
    Sent,
    [EnumMember(Value = "inProgress")]
    InProgress,
    [EnumMember(Value = "error")]
    Error,
}

public enum CacheMessageType
{
    [EnumMember(Value = "outgoing")]
    Outgoing,
    [EnumMember(Value = "incoming")]
    Incoming,
    [EnumMember(Value = "system")]
    System,
}
