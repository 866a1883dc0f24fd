/*
 * Domain error with a title and a message state that is red unless set; Default is one shared
 * instance with MessageState.Default.
 */
using Lanmerio.Common.Base.Errors.Domain;

namespace Lanmerio.Common.Ecom.PriceChecker;

public class UserMessage : DomainError
{
    public static readonly UserMessage Default = new() { MessageState = MessageState.Default };
    public MessageState MessageState { get; set; } = MessageState.Red;
    public string Title { get; set; } = string.Empty;
}
