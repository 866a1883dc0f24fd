/*
 * Holds the support chat state. The message history is read once from the cache into a single
 * ObservableCollection and saved back after each change. The manager also keeps the operator's
 * quick replies and details and the unread count. An outgoing message is added as InProgress, sent
 * through the socket service, then marked Sent or Error. Incoming socket frames add messages,
 * replace the quick replies or store operator details. Changes are published through the events,
 * and edits to the collection are marshalled to the main thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Cache;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.SupportChat.DTO;
using Lanmerio.Common.SupportChat.Models;
using AsyncAwaitBestPractices;
using CSharpFunctionalExtensions;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Common.SupportChat;

/// <summary>
/// Keeps the chat history (cached between launches), the operator's quick replies and the unread
/// count, sends the user's messages through the chat socket and publishes every change.
/// </summary>
public class SupportChatMessageManager
{
    /// <summary>
    /// History is saved under this key with a 30-day lifetime passed to each Save.
    /// </summary>
    private const string MessagesCacheKey = "support_chat_messages";
    private const string LeaveFeedbackButtonText = "Оставить отзыв";

    private readonly ISupportChatMessageService _messageService;
    private readonly ISupportChatAPI _api;
    private readonly IRequestExecutor _requestExecutor;
    private readonly IUserContext _userContext;
    private readonly ICache _cache;
    /// <summary>
    /// Guards the first cache read, so parallel GetMessages calls end up sharing one collection.
    /// </summary>
    private readonly SemaphoreSlim _messagesLock = new(1);

    private ObservableCollection<CacheMessage> _messages;
    /// <summary>
    /// Replaced, never edited, when new buttons arrive; GetMacrosAsync hands out a copy.
    /// </summary>
    private List<string> _macros = new();
    /// <summary>
    /// Last operator details from an OperatorInfo event, used for incoming messages that carry none
    /// of their own.
    /// </summary>
    private string _operatorName;
    private string _operatorImageUrl;
    /// <summary>
    /// Starts at 0, so a first fetched count of 0 raises no change event.
    /// </summary>
    private int _unreadMessagesCount;

    public SupportChatMessageManager(
        ISupportChatMessageService messageService,
        ISupportChatAPI api,
        IRequestExecutor requestExecutor,
        IUserContext userContext,
        ICache cache)
    {
        _messageService = messageService;
        _api = api;
        _requestExecutor = requestExecutor;
        _userContext = userContext;
        _cache = cache;

        // These handlers are attached once and not removed; a socket disconnect is raised again
        // with the manager as sender.
        _messageService.OnMessageReceived += OnSocketMessageReceived;
        _messageService.OnDisconnected += (_, e) => OnDisconnected?.Invoke(this, e);
    }

    public event EventHandler<CacheMessage> OnMessageUpdated;

    public event EventHandler<List<string>> OnButtonsUpdated;

    public event EventHandler OnDisconnected;

    public event EventHandler<int> OnUnreadMessagesCountChanged;

    /// <summary>
    /// No second connection is opened while the socket reports open.
    /// </summary>
    public Task<bool> ConnectAsync() =>
        _messageService.IsConnected ? Task.FromResult(true) : _messageService.ConnectAsync();

    public void Disconnect() => _messageService.Disconnect();

    /// <summary>
    /// The history is read from the cache once; afterwards the same collection is returned and
    /// changed in place.
    /// </summary>
    public async Task<Result<ObservableCollection<CacheMessage>, DomainError>> GetMessages()
    {
        await _messagesLock.WaitAsync().ConfigureAwait(false);
        try
        {
            // A missing cache entry gives an empty history. Cached messages are sorted by
            // SendTime, so messages saved at 10:05 and 10:01 come back with 10:01 first.
            if (_messages == null)
            {
                var cached = await _cache.TryGet<List<CacheMessage>>(MessagesCacheKey).ConfigureAwait(false);
                _messages = new ObservableCollection<CacheMessage>(
                    (cached ?? new List<CacheMessage>()).OrderBy(m => m.SendTime));
            }

            return Result.Success<ObservableCollection<CacheMessage>, DomainError>(_messages);
        }
        catch (Exception)
        {
            // Any exception from the cache read yields UnknownError, and _messages stays null, so
            // the next call tries the cache again.
            return Result.Failure<ObservableCollection<CacheMessage>, DomainError>(new UnknownError());
        }
        finally
        {
            _messagesLock.Release();
        }
    }

    /// <summary>
    /// Returns a copy, so callers can't change the stored list.
    /// </summary>
    public Task<IReadOnlyList<string>> GetMacrosAsync() =>
        Task.FromResult<IReadOnlyList<string>>(_macros.ToList());

    /// <summary>
    /// Exact text comparison: the button text must equal the constant character for character.
    /// </summary>
    public bool IsLeaveFeedbackButton(string text) => text == LeaveFeedbackButtonText;

    public void ClearMacro()
    {
        _macros = new List<string>();
        // The new empty list is published, so listeners drop the shown buttons.
        OnButtonsUpdated?.Invoke(this, _macros);
    }

    public Task SendMessage(string text) => SendMessage(text, null);

    public async Task SendMessage(string text, UploadFileResult file)
    {
        // A file message takes its type and URL from the upload result; without one it is a Text
        // message with no attachment.
        var message = new CacheMessage
        {
            Type = CacheMessageType.Outgoing,
            MessageType = file?.MessageType ?? MessageType.Text,
            Status = MessageStatusType.InProgress,
            Text = text,
            AttachmentUrl = file?.Url,
            SendTime = DateTime.Now
        };

        // The message is added and saved first, so it shows as in progress and stays in the
        // history if the send fails; Send then sets its final status.
        await AddMessage(message).ConfigureAwait(false);
        await Send(message).ConfigureAwait(false);
    }

    public async Task ResendMessage(CacheMessage message)
    {
        // The same message object is reused, so its Id and place in the history stay; listeners
        // see it back in progress before the send.
        message.Status = MessageStatusType.InProgress;
        OnMessageUpdated?.Invoke(this, message);
        await Send(message).ConfigureAwait(false);
    }

    public async Task DeleteMessage(CacheMessage message)
    {
        var messages = (await GetMessages().ConfigureAwait(false)).Value;
        // Removal runs on the main thread like every collection edit, and the shortened history is
        // then saved.
        await MainThread.InvokeOnMainThreadAsync(() => messages.Remove(message)).ConfigureAwait(false);
        await SaveMessages().ConfigureAwait(false);
    }

    /// <summary>
    /// Asks the chat service how many messages wait unread; a changed count is published.
    /// </summary>
    public async Task<Result<int, DomainError>> GetUnreadMessageCount()
    {
        // The client account id serves as the chat's command id; with no profile it is null.
        var cmdId = _userContext.Profile?.ClientAccountId;
        var result = await _requestExecutor
            .ExecuteWithToken((ct, token) => _api.GetMessageCount(cmdId, token, ct))
            .ConfigureAwait(false);

        // On failure the stored count is kept and no event is raised.
        if (result.IsFailure)
        {
            return Result.Failure<int, DomainError>(result.Error.ToBaseDomainError());
        }

        var count = result.Value.Count;
        // Only a change is published. Starting from 0, fetching 3, 3 and then 5 raises the event
        // for 3 and for 5.
        if (count != _unreadMessagesCount)
        {
            _unreadMessagesCount = count;
            OnUnreadMessagesCountChanged?.Invoke(this, count);
        }

        return Result.Success<int, DomainError>(count);
    }

    private async Task Send(CacheMessage message)
    {
        var result = await _messageService.SendMessage(message).ConfigureAwait(false);
        // Any failure from the socket service, including no connection, marks the message Error.
        // The status is saved before listeners are told.
        message.Status = result.IsSuccess ? MessageStatusType.Sent : MessageStatusType.Error;
        await SaveMessages().ConfigureAwait(false);
        OnMessageUpdated?.Invoke(this, message);
    }

    private async Task AddMessage(CacheMessage message)
    {
        var messages = await GetMessages().ConfigureAwait(false);
        // If the history can't be loaded, the message is dropped and nothing is saved.
        if (messages.IsFailure)
        {
            return;
        }

        await MainThread.InvokeOnMainThreadAsync(() => messages.Value.Add(message)).ConfigureAwait(false);
        await SaveMessages().ConfigureAwait(false);
    }

    private async Task SaveMessages()
    {
        // There is nothing to save until the history has been loaded once.
        if (_messages == null)
        {
            return;
        }

        // A snapshot list is saved, not the live collection.
        await _cache.Save(MessagesCacheKey, _messages.ToList(), TimeSpan.FromDays(30)).ConfigureAwait(false);
    }

    private void OnSocketMessageReceived(object sender, BaseWSMessageDTO socketMessage)
    {
        // A frame whose data is neither an object nor a JSON string is ignored, whatever its
        // event.
        var data = socketMessage.GetData();
        if (data == null)
        {
            return;
        }

        switch (socketMessage.Event)
        {
            case WSMessageEventType.NewMessage:
            case WSMessageEventType.NewMessageFromQueue:
                OnIncomingData(data);
                break;
            case WSMessageEventType.MessageReceived:
                // A MessageReceived frame carries the Id of an outgoing message. A match that is
                // not yet Sent becomes Sent, even after the send reported Error. An unknown Id, or
                // a history not loaded yet, is ignored.
                var sent = _messages?.FirstOrDefault(m => m.Id == data.Id);
                if (sent != null && sent.Status != MessageStatusType.Sent)
                {
                    sent.Status = MessageStatusType.Sent;
                    // The socket handler is synchronous, so saving runs in the background.
                    SaveMessages().SafeFireAndForget();
                    OnMessageUpdated?.Invoke(this, sent);
                }
                break;
        }
    }

    private void OnIncomingData(WSDataDTO data)
    {
        switch (data.Type)
        {
            case WSDataContentType.Buttons:
                // A Buttons event with no list clears the quick replies.
                _macros = data.Buttons ?? new List<string>();
                OnButtonsUpdated?.Invoke(this, _macros);
                break;
            case WSDataContentType.OperatorInfo:
                // These details are only stored; messages already in the history keep the details
                // they had.
                _operatorName = data.OperatorName;
                _operatorImageUrl = data.OperatorImageUrl;
                break;
            case WSDataContentType.Text:
            case WSDataContentType.Image:
            case WSDataContentType.File:
            case WSDataContentType.Location:
                // Adding runs without awaiting. An incoming message without an Id gets a new Guid,
                // and one without a time gets the current local time. A repeated frame with the
                // same Id is added again.
                AddMessage(new CacheMessage
                {
                    Id = data.Id ?? Guid.NewGuid().ToString(),
                    Type = CacheMessageType.Incoming,
                    MessageType = data.Type switch
                    {
                        WSDataContentType.Image => MessageType.Image,
                        WSDataContentType.File => MessageType.File,
                        WSDataContentType.Location => MessageType.Location,
                        _ => MessageType.Text
                    },
                    Status = MessageStatusType.Sent,
                    Text = data.Text,
                    AttachmentUrl = data.Url,
                    SendTime = data.Time ?? DateTime.Now,
                    OperatorName = data.OperatorName ?? _operatorName,
                    OperatorImageUrl = data.OperatorImageUrl ?? _operatorImageUrl
                }).SafeFireAndForget();
                break;
        }
    }
}
