using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.SupportChat;
using Lanmerio.Common.SupportChat.DTO;
using Lanmerio.Common.SupportChat.Models;
using Newtonsoft.Json.Linq;
using Xunit;
using static Lanmerio.Tests.Profile.Edges;

namespace Lanmerio.Tests.Profile;

/// <summary>
/// The support chat history: cached messages come back in the order they were sent, new ones
/// join at the end, and each keeps the state the chat socket reports for it.
/// </summary>
public class SupportChatMessagesTests
{
    /// <summary>
    /// The chat socket (the outside edge): sends fail while it is down, and frames can be pushed
    /// as if the operator's side sent them.
    /// </summary>
    private class ChatSocket : ISupportChatMessageService
    {
        public event EventHandler<BaseWSMessageDTO> OnMessageReceived;
        public event EventHandler OnDisconnected;
        public bool IsConnected => false;

        public Task<Result<CacheMessage, DomainError>> SendMessage(CacheMessage message) =>
            Task.FromResult(Result.Failure<CacheMessage, DomainError>(new UnknownError()));

        public Task<bool> ConnectAsync() => Task.FromResult(false);

        public void Disconnect(bool closeConnection = true) => OnDisconnected?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// A frame as the socket sends it: its data is JSON with the content type by name.
        /// </summary>
        public void Push(WSMessageEventType type, string data) =>
            OnMessageReceived?.Invoke(this, new BaseWSMessageDTO { Event = type, Data = JObject.Parse(data) });
    }

    [Fact]
    public async Task History_is_in_send_order_and_new_messages_join_at_the_end_with_their_state()
    {
        var cache = new MemoryCache();
        var sentFirst = new CacheMessage { Id = "a", Text = "Здравствуйте", SendTime = new DateTime(2026, 12, 1, 10, 0, 0), Type = CacheMessageType.Outgoing, Status = MessageStatusType.InProgress };
        var sentLater = new CacheMessage { Id = "b", Text = "Где мой заказ?", SendTime = new DateTime(2026, 12, 1, 10, 5, 0), Type = CacheMessageType.Outgoing, Status = MessageStatusType.Sent };
        await cache.Save("support_chat_messages", new List<CacheMessage> { sentLater, sentFirst });
        var socket = new ChatSocket();
        var chat = new SupportChatMessageManager(socket, Edge<ISupportChatAPI>.Create().Api, Executor(), new UserContext(cache), cache);

        var messages = (await chat.GetMessages()).Value;
        Assert.Equal(new[] { "a", "b" }, messages.Select(m => m.Id));

        // The socket confirms the first one; the user sends a new one while the socket is down;
        // then the operator answers.
        socket.Push(WSMessageEventType.MessageReceived, "{\"id\":\"a\",\"type\":\"text\"}");
        await chat.SendMessage("Алло?");
        socket.Push(WSMessageEventType.NewMessage, "{\"id\":\"c\",\"type\":\"text\",\"text\":\"Уже везём\"}");
        await Eventually(() => messages.Count == 4);

        Assert.Equal(new[] { "Здравствуйте", "Где мой заказ?", "Алло?", "Уже везём" }, messages.Select(m => m.Text));
        Assert.Equal(new[] { MessageStatusType.Sent, MessageStatusType.Sent, MessageStatusType.Error, MessageStatusType.Sent },
            messages.Select(m => m.Status));
        Assert.Equal(CacheMessageType.Incoming, messages[3].Type);
        // What is kept for the next launch is the same history.
        Assert.Equal(messages.Select(m => m.Id), ((List<CacheMessage>)cache.Values["support_chat_messages"]).Select(m => m.Id));
    }
}
