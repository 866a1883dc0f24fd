namespace Lanmerio.Common.DynamicFeedback;

/// <summary>
/// Kind of a feedback form row: the server field types (see FeedbackFieldDtoMapper) and the rows
/// the form adds itself (header, info, warning, send button).
/// </summary>
public enum FieldType
{
    Undefined,
    Bool,
    DateTime,
    Date,
    Integer,
    Float,
    ListSelection,
    TextField50,
    TextField250,
    TextField500,
    TextFieldUnlimited,
    File,
    Header,
    Info,
    Warning,
    SendButton
}
