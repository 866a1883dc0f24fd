/*
 * Domain-side user profile holding personal data, subscriptions, status flags and loyalty card
 * values, plus a few derived values for display and audience checks. CopyFilled moves the
 * user-editable fields from one instance into an existing one. UserContextExtensions reads
 * Birthday, Gender and IsLanmerioEmployee from it.
 */
using Lanmerio.Common.Common;
using Lanmerio.Common.LoyaltyProgram.Enums;

namespace Lanmerio.Common.PersonalCabinet.DomainModels;

public class ProfileModel
{
    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string Patronymic { get; set; }

    /// <summary>
    /// True only when Email is neither null nor empty.
    /// </summary>
    public bool HasEmail => !string.IsNullOrEmpty(Email);
    public string Email { get; set; }

    public string Phone { get; set; }

    public bool IsVirtualCard { get; set; }

    public Gender Gender { get; set; }

    public DateTime? Birthday { get; set; }

    public string Region { get; set; }

    public string City { get; set; }

    /// <summary>
    /// Источник регистрации
    /// Идентификатор источника регистрации пользователя(переменная канал)`
    /// </summary>
    public string SourceRegistration { get; set; }
    public List<SubscriptionModel> Subscribes { get; set; }

    public List<object> Stores { get; set; }
    public List<object> Addresses { get; set; }

    /// <summary>
    /// Ststus user
    /// null - в процессе проверки
    /// notValid - телефон не прошел проверку на уникальность.В учетную запись не может зайти
    /// valid - телефон прошел проверку на уникальность.
    /// </summary>
    public string UserStatus { get; set; }

    /// <summary>
    /// used deprecated
    /// </summary>
    public string ConfirmPhoneDt { get; set; }

    public string ClientAccountId { get; set; }

    public int MagentoAccountId { get; set; }
    public bool PhoneConfirmation { get; set; }

    /// <summary>
    /// Согласие с политикой конфиденциальности
    /// Допустимое значение "1".
    /// </summary>
    public bool PrivacyPolicyFlag { get; set; }
    /// <summary>
    /// Joins the two names with one space, so a null LastName still leaves a trailing space: "Anna"
    /// and null give "Anna ".
    /// </summary>
    public string FullName => $"{FirstName} {LastName}";

    /// <summary>
    /// Uses the same "002" prefix scheme as ProfileInfo, so an id of "12345" gives "00212345".
    /// </summary>
    public string CashbackQrCode => $"002{ClientAccountId}";

    public bool LoyaltyFlag { get; set; }

    public bool IsConfirmedSocialStatus { get; set; }

    public bool IsLanmerioEmployee { get; set; }

    /// <summary>
    /// Only employees map to Employees. Everyone else, including a profile left at the default
    /// false, maps to Clients.
    /// </summary>
    public AudienceType Audience => IsLanmerioEmployee ? AudienceType.Employees : AudienceType.Clients;

    #region Loyalty Program
    public string LoyaltyId { get; set; }
    public string CardNumber { get; set; }
    public string Cvc { get; set; }
    public string QrCode { get; set; }
    public int PointsAmount { get; set; }
    public int EPointsAmount { get; set; }
    public int MarksAmount { get; set; }
    public LoyaltyCardStatus CardStatus { get; set; }

    /// <summary>
    /// Согласие на получение электронных чеков
    /// </summary>
    public bool EReceiptEnabled { get; set; }
    #endregion

    /// <summary>
    /// Mutates and returns the first argument instead of creating a new object. Only FirstName,
    /// LastName, Birthday, Email and Gender are overwritten, and null source values are copied as
    /// well. A null argument throws NullReferenceException.
    /// </summary>
    public static ProfileModel CopyFilled(ProfileModel oldProfileModel, ProfileModel filedProfileModel)
    {
        oldProfileModel.FirstName = filedProfileModel.FirstName;
        oldProfileModel.LastName = filedProfileModel.LastName;
        oldProfileModel.Birthday = filedProfileModel.Birthday;
        oldProfileModel.Email = filedProfileModel.Email;
        oldProfileModel.Gender = filedProfileModel.Gender;

        return oldProfileModel;
    }
}
