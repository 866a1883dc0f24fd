/*
 * Carries one support message as the JSON body of the feedback POST. Newtonsoft writes each
 * property under the snake_case name of its JsonProperty attribute, and the constructor fills
 * every property at once.
 */
using Lanmerio.Common.Feedback.DTO;
using Newtonsoft.Json;

namespace Lanmerio.Common.Feedback;

/// <summary>
/// A message to support: who sends it, the city and category it is about, the text and an
/// optional uploaded attachment.
/// </summary>
public sealed class FeedbackMessage
{
    public FeedbackMessage(
        FeedbackCity city,
        string email,
        string fullName,
        int categoryId,
        string categoryName,
        bool callbackRequired,
        string phone,
        string text,
        string orderNumber,
        FeedbackAttachment attachment)
    {
        City = city;
        Email = email;
        FullName = fullName;
        CategoryId = categoryId;
        CategoryName = categoryName;
        CallbackRequired = callbackRequired;
        Phone = phone;
        Text = text;
        OrderNumber = orderNumber;
        Attachment = attachment;
    }

    /// <summary>
    /// Serialized as a nested object with the city's id, name and guid.
    /// </summary>
    [JsonProperty("city")]
    public FeedbackCity City { get; set; }

    [JsonProperty("email")]
    public string Email { get; set; }

    [JsonProperty("full_name")]
    public string FullName { get; set; }

    /// <summary>
    /// Sent under "category" as the numeric id of a FeedbackCategory from the service config; the
    /// category's name goes separately under "category_name".
    /// </summary>
    [JsonProperty("category")]
    public int CategoryId { get; set; }

    [JsonProperty("category_name")]
    public string CategoryName { get; set; }

    [JsonProperty("callback_required")]
    public bool CallbackRequired { get; set; }

    [JsonProperty("phone")]
    public string Phone { get; set; }

    [JsonProperty("text")]
    public string Text { get; set; }

    [JsonProperty("order_number")]
    public string OrderNumber { get; set; }

    /// <summary>
    /// Refers to a file by the id that the attachment upload returned, so the file is uploaded
    /// before the message is sent; null when no file is attached.
    /// </summary>
    [JsonProperty("attachment")]
    public FeedbackAttachment Attachment { get; set; }
}
