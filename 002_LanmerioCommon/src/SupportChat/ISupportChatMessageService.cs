/*
 * Live support-chat connection: connect, send a CacheMessage and get a Result back, and receive
 * complete messages through OnMessageReceived until OnDisconnected fires. IsConnected reports the
 * current state, and Disconnect takes closeConnection, which defaults to true.
 */
using Lanmerio.Common.SupportChat.DTO;
using Lanmerio.Common.SupportChat.Models;
using CSharpFunctionalExtensions;
using Plugin.Media.Abstractions;
using System;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;

namespace Lanmerio.Common.SupportChat;

public interface ISupportChatMessageService
{
    /// <summary>
    /// Fired when received complete message
    /// </summary>
    event EventHandler<BaseWSMessageDTO> OnMessageReceived;

    event EventHandler OnDisconnected;

    bool IsConnected { get; }

    Task<Result<CacheMessage, DomainError>> SendMessage(CacheMessage message);

    Task<bool> ConnectAsync();

    void Disconnect(bool closeConnection = true);
}
