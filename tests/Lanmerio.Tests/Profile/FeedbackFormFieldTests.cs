using Lanmerio.Common.DynamicFeedback.Mappers;
using Lanmerio.Common.DynamicFeedback.Responses;
using Xunit;

namespace Lanmerio.Tests.Profile;

/// <summary>
/// A field of the server-defined feedback form checks its text as it is typed.
/// </summary>
public class FeedbackFormFieldTests
{
    [Theory]
    // Type 7 is a 50-character text field: reaching the limit is reported.
    [InlineData(7L, null, 50, "Предел символов: 50")]
    // An e-mail field reports a malformed address.
    [InlineData(10L, Mask.EmailMask, 0, "Проверьте формат почты")]
    public void Typed_text_is_checked_and_the_error_clears_once_the_text_is_fixed(long type, Mask? mask, int length, string error)
    {
        var field = new FeedbackFieldDto { Type = type, Mask = mask, Binding = true, Display = true, NameFos = "Поле" }
            .ToFieldViewModel();

        field.Text = length > 0 ? new string('a', length) : "user@";

        Assert.True(field.Error);
        Assert.Equal(error, field.ErrorText);

        field.Text = "user@example.com";

        Assert.False(field.Error);
        Assert.Equal(string.Empty, field.ErrorText);
    }
}
