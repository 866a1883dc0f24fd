/*
 * Keeps one web socket to the chat server for the signed-in user. ConnectAsync opens it at the
 * admin tool base URL with the scheme switched to ws or wss, starts a background receive loop and
 * subscribes to the channel chat.{account id} with a pusher:subscribe frame. Each received frame
 * is parsed into BaseWSMessageDTO and raised. Outgoing messages go out as new_message frames on
 * the same channel. All sends share one lock, because ClientWebSocket allows only one pending
 * send. Disconnect or a broken connection ends the loop.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.SupportChat.DTO;
using Lanmerio.Common.SupportChat.Models;
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lanmerio.Common.SupportChat;

/// <summary>
/// Chat socket: subscribes to the user's chat channel, raises every frame it receives and sends the
/// user's messages as new_message frames on that channel.
/// </summary>
internal sealed class SupportChatMessageService : ISupportChatMessageService
{
    /// <summary>
    /// Appended to the environment's base URL before the scheme is switched.
    /// </summary>
    private const string SocketPath = "/chat/socket";

    private readonly AdminToolBaseUrlProvider _baseUrlProvider;
    private readonly IEnvironmentManager _environmentManager;
    private readonly IUserContext _userContext;
    private readonly IHttpMessageHandler _platformHandler;
    private readonly SemaphoreSlim _sendLock = new(1);

    /// <summary>
    /// The current socket; it is null before the first connect, after Disconnect, and after the
    /// receive loop ends without being asked to.
    /// </summary>
    private ClientWebSocket _socket;
    private CancellationTokenSource _receiveCancellation;
    /// <summary>
    /// Set on each connect from the profile; without a profile it is just "chat.".
    /// </summary>
    private string _channel;

    public SupportChatMessageService(
        AdminToolBaseUrlProvider baseUrlProvider,
        IEnvironmentManager environmentManager,
        IUserContext userContext,
        IHttpMessageHandler platformHandler)
    {
        _baseUrlProvider = baseUrlProvider;
        _environmentManager = environmentManager;
        _userContext = userContext;
        _platformHandler = platformHandler;
    }

    public event EventHandler<BaseWSMessageDTO> OnMessageReceived;

    public event EventHandler OnDisconnected;

    /// <summary>
    /// Only the Open state counts; Connecting, CloseSent and the other states report false.
    /// </summary>
    public bool IsConnected => _socket?.State == WebSocketState.Open;

    public async Task<bool> ConnectAsync()
    {
        if (IsConnected)
        {
            return true;
        }

        var baseUrl = _baseUrlProvider.BaseUrlForEnvironment(_environmentManager.CurrentEnvironment);
        // UriBuilder keeps host and path and swaps only the scheme: a base URL starting with https
        // gets wss, any other gets ws.
        var uri = new UriBuilder(baseUrl + SocketPath)
        {
            Scheme = baseUrl.StartsWith("https") ? "wss" : "ws"
        }.Uri;
        var socket = new ClientWebSocket();
        try
        {
            // The handshake goes out through the platform's HTTP handler, as every API request does.
            await socket.ConnectAsync(uri, new HttpMessageInvoker((HttpMessageHandler)_platformHandler, false), CancellationToken.None).ConfigureAwait(false);
        }
        catch (Exception)
        {
            // A failed handshake leaves the previous socket state untouched and reports false.
            socket.Dispose();
            return false;
        }

        _socket = socket;
        _channel = $"chat.{_userContext.Profile?.ClientAccountId}";
        _receiveCancellation = new CancellationTokenSource();
        // The loop is started without awaiting and is given this socket and token, so it keeps
        // reading this socket even after _socket changes.
        _ = ReceiveLoop(socket, _receiveCancellation.Token);

        // The subscribe frame goes out after the loop starts, so any reply to it is read.
        await SendFrame(new JObject
        {
            ["event"] = "pusher:subscribe",
            ["data"] = new JObject { ["channel"] = _channel }
        }).ConfigureAwait(false);
        // This is true if the socket is still open, even when the subscribe frame could not be
        // sent.
        return IsConnected;
    }

    public async Task<Result<CacheMessage, DomainError>> SendMessage(CacheMessage message)
    {
        // Without an open socket this fails at once with ConnectionError; nothing is queued.
        if (!IsConnected)
        {
            return Result.Failure<CacheMessage, DomainError>(new ConnectionError());
        }

        // The message keeps its client-made Id, so a later MessageReceived frame can be matched to
        // it.
        var data = new WSDataDTO
        {
            Id = message.Id,
            Type = message.MessageType.ToWSDataContentType(),
            Text = message.Text,
            Url = message.AttachmentUrl,
            CmdId = _userContext.Profile?.ClientAccountId,
            Time = message.SendTime
        };
        var payload = JObject.FromObject(data);
        // The socket expects the wire name of the content type, not its number.
        payload["type"] = data.Type.GetEnumMemberValue();
        var sent = await SendFrame(new JObject
        {
            ["event"] = "new_message",
            ["channel"] = _channel,
            ["data"] = payload
        }).ConfigureAwait(false);

        // Success only means the frame was written to the socket.
        return sent
            ? Result.Success<CacheMessage, DomainError>(message)
            : Result.Failure<CacheMessage, DomainError>(new ConnectionError());
    }

    public void Disconnect(bool closeConnection = true)
    {
        // Clearing _socket first makes IsConnected false and stops new sends at once.
        var socket = _socket;
        _socket = null;
        // The cancelled token tells the receive loop this close was asked for, so it raises no
        // OnDisconnected.
        _receiveCancellation?.Cancel();
        if (socket == null)
        {
            return;
        }

        // With closeConnection false, or a socket no longer open, the socket is neither closed nor
        // disposed here.
        if (closeConnection && socket.State == WebSocketState.Open)
        {
            // Only the output side is closed, and the socket is disposed once that close finishes,
            // whether it succeeded or not.
            socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None)
                .ContinueWith(_ => socket.Dispose());
        }
    }

    private async Task<bool> SendFrame(JObject frame)
    {
        var socket = _socket;
        // _socket is read once into a local, so a concurrent Disconnect can't null it mid-send.
        if (socket?.State != WebSocketState.Open)
        {
            return false;
        }

        await _sendLock.WaitAsync().ConfigureAwait(false);
        try
        {
            // Each frame goes out as one complete UTF-8 text message with no indentation.
            var bytes = Encoding.UTF8.GetBytes(frame.ToString(Formatting.None));
            await socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None)
                .ConfigureAwait(false);
            return true;
        }
        catch (Exception)
        {
            // A send error is reported as false, and the lock is still released.
            return false;
        }
        finally
        {
            _sendLock.Release();
        }
    }

    /// <summary>
    /// Reads frames until the socket closes; a close that Disconnect did not ask for is published.
    /// </summary>
    private async Task ReceiveLoop(ClientWebSocket socket, CancellationToken cancellationToken)
    {
        // Frames longer than the buffer arrive in pieces and are joined in the MemoryStream; a
        // 20000-byte frame takes three reads of at most 8192 bytes.
        var buffer = new byte[8192];
        try
        {
            while (socket.State == WebSocketState.Open && !cancellationToken.IsCancellationRequested)
            {
                using var frame = new MemoryStream();
                WebSocketReceiveResult result;
                do
                {
                    result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancellationToken)
                        .ConfigureAwait(false);
                    frame.Write(buffer, 0, result.Count);
                }
                while (!result.EndOfMessage && result.MessageType != WebSocketMessageType.Close);

                // A close frame ends the loop without parsing the bytes read.
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    break;
                }

                // Text that is not valid JSON throws and ends the loop like a broken connection;
                // an exception from an OnMessageReceived handler ends it too.
                var message = JsonConvert.DeserializeObject<BaseWSMessageDTO>(Encoding.UTF8.GetString(frame.ToArray()));
                if (message != null)
                {
                    OnMessageReceived?.Invoke(this, message);
                }
            }
        }
        catch (Exception)
        {
            // A broken connection ends the loop like a close frame does.
        }

        // Only a close nobody asked for clears _socket, disposes the socket and raises
        // OnDisconnected; after Disconnect the loop exits quietly.
        if (!cancellationToken.IsCancellationRequested)
        {
            _socket = null;
            socket.Dispose();
            OnDisconnected?.Invoke(this, EventArgs.Empty);
        }
    }
}
