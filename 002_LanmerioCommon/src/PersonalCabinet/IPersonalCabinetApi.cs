using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Common.PersonalCabinet.DTO;
using Refit;

namespace Lanmerio.Common.PersonalCabinet;

/// <summary>
/// Refit contract for sign-in and profile calls. Credentials and tokens go in headers.
/// </summary>
public interface IPersonalCabinetApi
{
    #region GetMethods

    /// <summary>
    /// Token10 is the anonymous token; its login is fixed by the header.
    /// </summary>
    [Get("/clientauth/token")]
    [Headers("login: anonymous")]
    Task<TokenDto> Token10(
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Получить токен второго уровня для анонимного клиента
    /// </summary>
    /// <param name="login">Логин</param>
    /// <param name="password">Пароль</param>
    [Get("/clientauth/token")]
    Task<TokenDto> Token20(
        [Header("password")] string password,
        [Header("login")] string login = "checkmail_user",
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Needs a level-80 token, and the session id comes back as plain text.
    /// </summary>
    [Get("/clientprofile/rgSessionId")]
    Task<string> NewYearGameToken([Header("access_token")] string token80,
        CancellationToken token);
    
    /// <summary>
    /// Получить токен данных профиля
    /// </summary>
    /// <param name="phone">Номер телефона</param>
    /// <param name="pin">Pin-код</param>
    /// <param name="deviceId">Идентификатор устройства</param>
    [Get("/clientauth/token")]
    Task<TokenDto> Token80(
        [Header("phone")] string phone,
        [Header("password")] string pin,
        [Header("deviceid")] string deviceId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Получить токен данных профиля(для юзера без телефона, но с активированной почтой)
    /// </summary>
    /// <param name="email">Почта</param>
    /// <param name="password">Пароль</param>
    /// <param name="deviceId">Идентификатор устройства</param>
    [Get("/clientauth/token")]
    Task<TokenDto> Token80ByEmail(
        [Header("mail")] string email,
        [Header("password")] string password,
        [Header("deviceid")] string deviceId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Привязать номер телефона к акаунту
    /// </summary>
    /// <param name="phoneToken80">Токен пользователя с указанным телефоном</param>
    /// <param name="email">Почта</param>
    /// <param name="password">Пароль</param>
    /// <param name="deviceId">Идентификатор устройства</param>
    [Get("/clientauth/token")]
    Task<TokenDto> BindPhoneToEmail(
        [Header("access_token")] string phoneToken80,
        [Header("mail")] string email,
        [Header("password")] string password,
        [Header("deviceid")] string deviceId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Получить профиль
    /// </summary>
    /// <param name="token80">Токен</param>
    [Get("/clientprofile/profile")]
    Task<ProfileResponseDto> GetProfile(
        [Header("access_token")] string token80,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Получить подписки профиля
    /// </summary>
    /// <param name="token80">Токен</param>
    [Get("/clientprofile/subscribes")]
    Task<SubscriptionsListDto> GetSubscriptions(
        [Header("access_token")] string token80,
        CancellationToken cancellationToken = default);

    #endregion

    #region PostMethods

    /// <summary>
    /// Обновить данные профиля
    /// </summary>
    /// <param name="profileDto">Данные профиля</param>
    /// <param name="token80">Токен</param>
    [Post("/clientprofile/profile")]
    Task<ProfileResponseDto> UpdateProfile(
        [Body] ProfileDto profileDto,
        [Header("access_token")] string token80,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Sends source: 1 like CheckPhone, and creates a further account for the token owner.
    /// </summary>
    [Put("/clientprofile/createAnotherAccount")]
    [Headers("source: 1")]
    Task<CreateNewAccountResponseDto> CreateNewAccount(
        [Body] ProfileDto profileDto,
        [Header("access_token")] string token80,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Проверить телефон в профиле
    /// </summary>
    /// <param name="token20">Токен второго уровня</param>
    /// <param name="phone">Телефон</param>
    /// <param name="deviceid">Device Id</param>
    /// <param name="needHash">Является ли <see cref="phone"/> - хэшом</param>
    [Get("/clientprofile/checkphone")]
    [Headers("source: 1")]
    Task<CheckPhoneDto> CheckPhone(
        [Header("access_token")] string token20,
        [Header("phone")] string phone,
        [Header("deviceid")] string deviceid,
        [Query] bool needHash,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Проверить токен второго уровня
    /// </summary>
    /// <param name="token20">Токен второго уровня</param>
    [Post("/clientauth/token")]
    Task<ValidateTokenDto> ValidateToken(
        [Header("access_token")] string token20,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Проверить аккаунт на существование (восстановление доступа)
    /// </summary>
    /// <param name="token80">Токен</param>
    /// <param name="dto">Данные профиля для проверки</param>
    [Post("/clientprofile/checkAccount")]
    Task<BasePersonalCabinetResponseDto> CheckAccount(
        [Header("access_token")] string token80,
        [Body] CheckAccountRequestDto dto,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Начать верификацию телефона
    /// </summary>
    /// <param name="phone">Телефон</param>
    /// <param name="needHash">Является <see cref="phone"/> хэшом</param>
    /// <param name="token80">Токен</param>
    [Get("/clientprofile/verifyphone")]
    Task<BasePersonalCabinetResponseDto> BeginVerifyPhone(
        [Header("access_token")] string token80,
        [Header("phone")] string phone,
        [Query] bool needHash,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Верифицировать телефон
    /// </summary>
    /// <param name="phone">Телефон</param>
    /// <param name="pin">Pin-код</param>
    /// <param name="token80">Токен</param>
    [Post("/clientprofile/verifyphone")]
    Task<BasePersonalCabinetResponseDto> VerifyPhone(
        [Header("access_token")] string token80,
        [Header("phone")] string phone,
        [Header("pin")] string pin,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Выйти из аккаунта
    /// </summary>
    /// <param name="forAll">Выйти ли на всех устройствах</param>
    /// <param name="osType">Тип ОС</param>
    /// <param name="mobileType">Тип устройства</param>
    /// <param name="resolution">Разрешение экрана</param>
    /// <param name="token80">Токен</param>
    [Get("/clientauth/logout")]
    Task<LogoutResponseDto> Logout(
        [Header("access_token")] string token80,
        [Header("forAll")] bool forAll,
        [Header("ostype")] string osType = "",
        [Header("mobiletype")] string mobileType = "",
        [Header("resolution")] string resolution = "");
        
    /// <summary>
    /// Отправить заявку на новый пароль
    /// </summary>
    /// <param name="email">Почта</param>
    [Get("/clientauth/recoverypassword")]
    Task<RecoverPasswordResponseDto> RecoverPassword(
        [Header("email")] string email);


    /// <param name="token80">Токен</param>
    [Get("/clientprofile/isExist")]
    Task<PasswordExistResponseDto> PasswordExists(
        [Header("access_token")] string token80);


    /// <param name="token80">Токен</param>
    /// <param name="oldPassword">Старый пароль</param>
    /// <param name="newPassword">Новый пароль</param>
    [Post("/clientprofile/changepassword")]
    Task<PasswordExistResponseDto> ChangePassword(
        [Header("access_token")] string token80, 
        [Header("oldpassword")] string oldPassword, 
        [Header("newpassword")] string newPassword);

    #endregion
}
