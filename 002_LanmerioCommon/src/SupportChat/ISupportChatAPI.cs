/*
 * Refit client for support-chat HTTP calls. GetMessageCount sends the id as the query parameter
 * CMD_ID and the token in X-Token-CMD, alongside the interface-level Authorization header.
 * TestReceiveMessage posts a WSDataDTO and takes its own Authorization value.
 */
using Lanmerio.Common.SupportChat.DTO;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.SupportChat;

[Headers("Authorization: Basic <BASIC_AUTH_CREDENTIALS>")]
public interface ISupportChatAPI {
    [Get("/chat/mssgcount")]
    Task<MessageCountResponseDTO> GetMessageCount([AliasAs("CMD_ID")] string cmdId, [Header("X-Token-CMD")] string token80, CancellationToken cancellationToken = default);

    [Post("/beesender/mob-app-chat-test")]
    Task<object> TestReceiveMessage( [Body] WSDataDTO message, [Header("Authorization")] string auth = "Basic <CHAT_TEST_CREDENTIALS>", CancellationToken cancellationToken = default);
}
