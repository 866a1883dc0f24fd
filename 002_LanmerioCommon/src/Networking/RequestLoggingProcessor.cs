/*
 * Logs each HTTP exchange around a caller-supplied send function: the request before sending and
 * the response after, both tagged with one fresh Guid so the pair can be matched. If sending
 * throws, an error entry named as a response is logged and the exception is rethrown. HttpMessage
 * gives requests and responses a common shape, and HttpMessageConverter turns it into an event
 * name and a text of status, content headers and readable body.
 */
using System.Net.Http;
using System.Text.RegularExpressions;
using Lanmerio.Common.Logs;
using Lanmerio.Common.Extensions;
using System.Net.Http.Headers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanmerio.Common.Networking;

public class RequestLoggingProcessor
{
    private readonly ILogService _logService;

    public RequestLoggingProcessor(ILogService logService)
    {
        _logService = logService;
    }

    public async Task<HttpResponseMessage> SendRequestWithLogging(
        Func<HttpRequestMessage, Task<HttpResponseMessage>> sendRequestFunc,
        HttpRequestMessage request)
    {
        // One id per call ties the request, response and error entries together.
        Guid id = Guid.NewGuid();
        await Log(new HttpMessage(request), id, _logService);
        try
        {
            HttpResponseMessage response = await sendRequestFunc(request);
            await Log(new HttpMessage(response), id, _logService);
            return response;
        }
        catch (Exception e)
        {
            // No response exists on failure, so the name is built from the request with the type
            // forced to Response, e.g. "Response [<id>] GET /orders?page=2".
            _logService.LogError(
                HttpMessageConverter.GetMessageAsLogEventName(id, new HttpMessage(request), HttpMessage.MessageType.Response) ?? "",
                e.ToString(),
                LogType.ApiRequest,
                SystemType.MobileApp);
            // A bare throw keeps the original stack trace; logging never swallows the failure.
            throw;
        }        
    }
    
    private static async Task Log(HttpMessage message, Guid id, ILogService logService) =>
        logService.LogInfo(
            HttpMessageConverter.GetMessageAsLogEventName(id, message),
            await HttpMessageConverter.GetMessageAsString(message).ConfigureAwait(false),
            LogType.ApiRequest,
            SystemType.MobileApp);
    
    private class HttpMessage
    {
        public HttpContent? Content { get; }
        public HttpHeaders Headers { get; }
        public Uri RequestUri { get; }
        public HttpMethod Method { get; }
        public MessageType Type { get; }
        public HttpResponseMessage? Response { get; }

        public HttpMessage(HttpRequestMessage request)
        {
            Method = request.Method;
            // The event name needs the path and query, so a request without a URI cannot be
            // described.
            RequestUri = request.RequestUri ?? throw new NullReferenceException(nameof(RequestUri));
            Headers = request.Headers;
            Content = request.Content;
            Type = MessageType.Request;
        }

        public HttpMessage(HttpResponseMessage response)
        {
            // Method and URI come from the request this response answers, so both log entries
            // share the same name suffix.
            Method = response.RequestMessage?.Method ?? throw new NullReferenceException(nameof(response.RequestMessage));
            RequestUri = response.RequestMessage?.RequestUri ?? throw new NullReferenceException(nameof(response.RequestMessage));
            Headers = response.Headers;
            Content = response.Content;
            Type = MessageType.Response;
            Response = response;
        }

        public enum MessageType
        {
            Request,
            Response,
        }
    }
    
    private static class HttpMessageConverter
    {
        /// <summary>
        /// Example: a POST to /api/items?id=7 yields "Request [&lt;id&gt;] POST /api/items?id=7";
        /// specifiedType, when given, replaces the message's own type.
        /// </summary>
        public static string? GetMessageAsLogEventName(
            Guid id,
            HttpMessage message,
            HttpMessage.MessageType? specifiedType = null) =>
            $"{specifiedType ?? message.Type} [{id}] {message.Method} {message.RequestUri.PathAndQuery}";
            
        /// <summary>
        /// A message without content logs an empty text, even a response, so its status line is
        /// skipped too.
        /// </summary>
        public static async Task<string> GetMessageAsString(HttpMessage message)
        {
            if (message.Content == null)
            {
                return string.Empty;
            }

            IEnumerable<string> content = await GetContent(message, message.Content);
            
            // Example: a 404 response starts with "NotFound 404" on its own line.
            string response = (message.Response != null)
                ? $"{message.Response.StatusCode} {(int)message.Response.StatusCode}\n"
                : "";
            
            // Only content headers are listed, followed by the body lines; message-level headers
            // serve only to decide whether the body is text.
            IEnumerable<string> headers = message.Content.Headers
                .Select(h => $"{h.Key}: {string.Join(", ", h.Value)}")
                .Concat(content);
            
            return response + string.Join("\n", headers);
        }

        private static async Task<IEnumerable<string>> GetContent(HttpMessage message, HttpContent content)
        {
            // The body is read only for StringContent or a text-like Content-Type in either header
            // set; other bodies are left out of the log.
            if (message.Content is StringContent
                || IsTextBasedContentType(message.Headers)
                || IsTextBasedContentType(content.Headers))
            {
                string result = await content.ReadAsStringAsync();
                // Regex.Unescape throws on an invalid escape sequence, in which case the body is
                // logged as read.
                string body;
                try
                {
                    body = Regex.Unescape(result);
                }
                catch (ArgumentException)
                {
                    body = result;
                }
                return new[] {"Content:", string.Join("", body)};
            }

            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Compared with ContainsIgnoreCase as substrings of the Content-Type value, so
        /// "application/json; charset=utf-8" counts as text through "json".
        /// </summary>
        private static readonly string[] s_textBasedContentTypes =
        {
            "html",
            "text",
            "xml",
            "json",
            "txt",
            "x-www-form-urlencoded"
        };

        internal static bool IsTextBasedContentType(HttpHeaders headers)
        {
            // Several Content-Type values are joined with spaces so one substring check covers
            // them all; a missing header means not text.
            if (headers.TryGetValues("Content-Type", out IEnumerable<string>? values))
            {
                string toMatch = string.Join(" ", values ?? Array.Empty<string>());
                return s_textBasedContentTypes.Any(t => toMatch.ContainsIgnoreCase(t));
            }

            return false;
        }
    }
}
