using Newtonsoft.Json;

namespace Lanmerio.Common.PersonalCabinet.DTO;

public class ProfileDto
{
    /// <summary>
    /// Имя
    /// Максимальное кол-во символов 30
    /// </summary>
    [JsonProperty("givenName")]
    public string GivenName { get; set; }

    /// <summary>
    /// Фамилия
    /// Максимальное кол-во символов 30
    /// </summary>
    [JsonProperty("sn")]
    public string Sn { get; set; }

    /// <summary>
    /// Отчество
    /// Максимальное кол-во символов 30
    /// </summary>
    [JsonProperty("patronymic")]
    public string Patronymic { get; set; }

    /// <summary>
    /// основной e-mail
    /// Максимальное кол-во символов 255
    /// </summary>
    [JsonProperty("mail")]
    public string Mail { get; set; }

    /// <summary>
    /// Secondary email, kept apart from Mail.
    /// </summary>
    [JsonProperty("additionalMail")]
    public string AdditionalMail { get; set; }

    /// <summary>
    /// Основной номер телефона
    /// Формат "+7 771 77 777 77"
    /// </summary>
    [JsonProperty("telnum_for_reg")]
    public string TelNumForReg { get; set; }

    /// <summary>
    /// Пол
    /// Одно из значений: ["male", "female"]
    /// </summary>
    [JsonProperty("sex")]
    public string Sex { get; set; }

    /// <summary>
    /// Дата рождения
    /// Опционально
    /// Формат даты ISO-8601 date + time ("2021-01-10T14:04:25+05:00")
    /// </summary>
    [JsonProperty("birthday")]
    public string Birthday { get; set; }

    /// <summary>
    /// Область проживания
    /// Не удаляемый параметр
    /// Максимальное кол-во символов 255
    /// </summary>
    [JsonProperty("region")]
    public string Region { get; set; }

    /// <summary>
    /// Город проживания
    /// Не удаляемый параметр
    /// Максимальное кол-во символов 255
    /// </summary>
    [JsonProperty("city")]
    public string City { get; set; }

    /// <summary>
    /// Источник регистрации
    /// Идентификатор источника регистрации пользователя (переменная канал)
    /// Другое из предоставленных значений (см. файл exceldata.xlsx, лист
    /// «Источники регистрации»)
    /// </summary>
    [JsonProperty("src_reg")]
    public string SourceRegistration { get; set; }

    /// <summary>
    /// Подписки
    /// </summary>
    [JsonProperty("subscribes")]
    public List<SubscriptionDto> Subscribes { get; set; }

    /// <summary>
    /// used agnostic in the App
    /// </summary>
    [JsonProperty("stores")]
    public List<object> Stores { get; set; }

    /// <summary>
    /// Elements are left untyped, as with Stores.
    /// </summary>
    [JsonProperty("addresses")]
    public List<object> Addresses { get; set; }

    [JsonProperty("phone_confirmation")]
    public bool PhoneConfirmation { get; set; }

    /// <summary>
    /// Raw status string that ProfileModel.UserStatus documents.
    /// </summary>
    [JsonProperty("user_status")]
    public string UserStatus { get; set; }

    /// <summary>
    /// Kept as a raw string, with no date parsing here.
    /// </summary>
    [JsonProperty("confirm_phone_dt")]
    public string ConfirmPhoneDt { get; set; }

    /// <summary>
    /// Номер карты клиента
    ///Максимальное кол-во символов 20
    /// </summary>
    [JsonProperty("clientAccountID")]
    public string ClientAccountId { get; set; }

    /// <summary>
    /// ID клиента в Magento
    /// </summary>
    [JsonProperty("magentoClientAccountID")]
    public int MagentoAccountId { get; set; }    

    /// <summary>
    /// Согласие с политикой конфиденциальности
    /// Допустимое значение "1".
    /// При передаче значения "0" будёт ошибка.
    /// </summary>
    [JsonProperty("privacyPolicyFlag")]
    public string PrivacyPolicyFlag { get; set; }

    /// <summary>
    /// Sent as an int, while ProfileModel holds it as a bool.
    /// </summary>
    [JsonProperty("loyalty_agr")]
    public int LoyaltyFlag { get; set; }

    [JsonProperty("loyalty_id")]
    public string LoyaltyId { get; set; }

    /// <summary>
    /// Nullable, so a missing flag stays distinct from false.
    /// </summary>
    [JsonProperty("ereceipt_flag")]
    public bool? EreceiptFlag { get; set; }
}
