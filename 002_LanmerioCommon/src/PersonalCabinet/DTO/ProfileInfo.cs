/*
 * Profile payload mapped from JSON keys such as givenName, sn and mail, with a derived QR account
 * string, a copy method and value equality. Clone builds a new instance property by property.
 * Equals compares a subset of the name, phone and date fields, while GetHashCode uses only the
 * account id.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.PersonalCabinet.DTO;

public sealed class ProfileInfo
{
    [JsonProperty("givenName")]
    public string FirstName { get; set; }

    [JsonProperty("sn")]
    public string LastName { get; set; }
    [JsonProperty("mail")]
    public string Email { get; set; }
    [JsonProperty("mobile")]
    public string Phone { get; set; }

    [JsonProperty("telnum_for_reg")]
    public string PhoneForPinReceiving { get; set; }

    [JsonProperty("clientAccountID")]
    public string ClientAccountId { get; set; }

    /// <summary>
    /// Not serialized. It prefixes "002" to the account id, so an id of "12345" yields "00212345"
    /// and a null id yields "002".
    /// </summary>
    [JsonIgnore]
    public string ClientAccountIdFormatedForQR => "002" + ClientAccountId;

    [JsonProperty("magentoClientAccountID")]
    public string MagentoClientAccountId { get; set; }

    /// <summary>
    /// Getter only, so every serialized instance sends 1 whatever the input was.
    /// </summary>
    [JsonProperty("privacyPolicyFlag")]
    public int PrivacyPolicyFlag => 1;

    [JsonProperty("subscriptionFlag")]
    public int SubscriptionFlag { get; set; }
    [JsonProperty("birthday")]
    public string Birthday { get; set; }
    [JsonProperty("city")]
    public string City { get; set; }
    [JsonProperty("status")]
    public string Status { get; set; }
    [JsonProperty("phone_confirmation")]
    public bool PhoneConfirmed { get; set; }

    /// <summary>
    /// Copies nine properties into a new instance. PhoneForPinReceiving, Status and PhoneConfirmed
    /// keep their defaults in the copy.
    /// </summary>
    public ProfileInfo Clone()
    {
        return new ProfileInfo
        {
            Birthday = Birthday,
            City = City,
            Email = Email,
            ClientAccountId = ClientAccountId,
            FirstName = FirstName,
            LastName = LastName,
            MagentoClientAccountId = MagentoClientAccountId,
            Phone = Phone,
            SubscriptionFlag = SubscriptionFlag
        };
    }

    /// <summary>
    /// Requires the exact runtime type, then ANDs string equality of FirstName, LastName, Phone,
    /// Birthday and City. Email and both account ids are not compared.
    /// </summary>
    public override bool Equals(object obj)
    {
        var equals = true;

        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        var profileInfo = (ProfileInfo)obj;
        equals &= Equals(FirstName, profileInfo.FirstName);
        equals &= Equals(LastName, profileInfo.LastName);
        equals &= Equals(Phone, profileInfo.Phone);
        equals &= Equals(Birthday, profileInfo.Birthday);
        equals &= Equals(City, profileInfo.City);

        return equals;
    }

    /// <summary>
    /// The hash comes only from ClientAccountId and is zero when that id is null.
    /// </summary>
    public override int GetHashCode()
    {
        return ClientAccountId?.GetHashCode() ?? 0;
    }
}
