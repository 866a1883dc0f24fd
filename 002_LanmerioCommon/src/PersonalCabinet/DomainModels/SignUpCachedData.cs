/*
 * Immutable snapshot of the values entered on the sign-up form: phone, names, email, gender,
 * optional birthday and subscription choice.
 */
namespace Lanmerio.Common.PersonalCabinet.DomainModels;

public class SignUpCachedData
{
    public string PhoneText { get; }

    public string FirstName { get; }

    public string LastName { get; }

    public string EmailText { get; }

    public Gender SelectedGender { get; }

    public DateTime? Birthday { get; }

    public bool SubscriptionFlag { get; }

    /// <summary>
    /// Stores each argument exactly as passed, with no validation or trimming.
    /// </summary>
    public SignUpCachedData(string phoneText, string firstName, string lastName, string emailText, Gender selectedGender, DateTime? birthday, bool subscriptionFlag)
    {
        PhoneText = phoneText;
        FirstName = firstName;
        LastName = lastName;
        EmailText = emailText;
        SelectedGender = selectedGender;
        Birthday = birthday;
        SubscriptionFlag = subscriptionFlag;
    }
}
