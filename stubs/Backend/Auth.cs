// Stand-in for the app's personal-cabinet server (sign-in by phone and SMS PIN, tokens, profile).
// The PIN "sent by SMS" is written to this program's console and checked when the app asks for
// its level-80 token.
using Lanmerio.Common.PersonalCabinet.DTO;
using Microsoft.AspNetCore.Http;

namespace Lanmerio.Backend;

public static class Auth
{
    private static readonly Random Rng = new();

    public static IResult Error(int code, string message, int status = 400) =>
        Wire.Json(new BasePersonalCabinetResponseDto { Error = code, Message = message }, status);

    public static IResult SessionExpired() => Error(401, "token is unknown or expired", 401);

    /// <summary>The level of a known token in the access_token header, or 0.</summary>
    public static int Level(State s, HttpRequest r)
    {
        var token = Wire.Header(r, "access_token");
        lock (s.Gate) return token != null && s.Tokens.TryGetValue(token, out var session) ? session.Level : 0;
    }

    public static Account User(State s, HttpRequest r, string header = "access_token")
    {
        lock (s.Gate) return s.AccountOf(Wire.Header(r, header));
    }

    private static string SendPin(State s, string phone)
    {
        var pin = Rng.Next(0, 10000).ToString("D4");
        lock (s.Gate) s.Pins[phone] = pin;
        Console.WriteLine($"SMS to +{phone}: PIN {pin}");
        return pin;
    }

    private static IResult Blocked() => Error(305, "Аккаунт заблокирован");

    /// <summary>The phone of a phone account's session moves to the e-mail account, which counts it as confirmed.</summary>
    private static void Bind(State s, Account phoneAccount, Account account)
    {
        if (phoneAccount == null) return;
        if (phoneAccount != account)
        {
            s.Accounts.Remove(phoneAccount.Phone);
            s.Accounts.Remove(account.Phone ?? "");
            account.Phone = phoneAccount.Phone;
            account.Profile.TelNumForReg = phoneAccount.Phone;
            s.Accounts[account.Phone] = account;
        }
        account.Profile.PhoneConfirmation = true;
    }

    private static Account ByMail(State s, string mail, string password) =>
        string.IsNullOrEmpty(mail) || string.IsNullOrEmpty(password) ? null
            : s.Accounts.Values.FirstOrDefault(a => string.Equals(a.Profile?.Mail, mail, StringComparison.OrdinalIgnoreCase) && a.Password == password);

    public static void Map(RouteGroupBuilder lk, State s)
    {
        lk.MapGet("/clientauth/token", (HttpRequest r) =>
        {
            var login = Wire.Header(r, "login");
            var phone = State.Digits(Wire.Header(r, "phone"));
            var password = Wire.Header(r, "password");
            if (login == "anonymous")
            {
                lock (s.Gate) return Wire.Json(new TokenDto { AccessToken = s.Issue(10) });
            }
            if (login == "checkmail_user")
            {
                if (string.IsNullOrEmpty(password)) return Error(302, "Неверный логин или пароль");
                lock (s.Gate) return Wire.Json(new TokenDto { AccessToken = s.Issue(20) });
            }
            if (phone.Length > 0)
            {
                lock (s.Gate)
                {
                    if (!s.Pins.TryGetValue(phone, out var pin)) return Error(304, "Срок действия кода истёк");
                    if (pin != password) return Error(303, "Неверный код");
                    s.Pins.Remove(phone);
                    if (s.AccountFor(phone).Blocked) return Blocked();
                    return Wire.Json(new TokenDto { AccessToken = s.Issue(80, phone) });
                }
            }
            // Sign-in by e-mail and password; with a phone token in access_token the phone is bound
            // to the e-mail account.
            var mail = Wire.Header(r, "mail");
            lock (s.Gate)
            {
                var account = ByMail(s, mail, password);
                if (account == null) return Error(302, "Неверный логин или пароль");
                if (account.Blocked) return Blocked();
                Bind(s, s.AccountOf(Wire.Header(r, "access_token")), account);
                return Wire.Json(new TokenDto { AccessToken = s.Issue(80, account.Phone) });
            }
        });

        lk.MapPost("/clientauth/token", (HttpRequest r) =>
            Wire.Json(new ValidateTokenDto { Validate = Level(s, r) >= 20 }));

        lk.MapGet("/clientprofile/checkphone", (HttpRequest r) =>
        {
            if (Level(s, r) < 20) return SessionExpired();
            var phone = State.Digits(Wire.Header(r, "phone"));
            if (phone.Length < 10) return Error(301, "Неверный номер телефона");
            SendPin(s, phone);
            bool known;
            lock (s.Gate) known = s.Accounts.ContainsKey(phone);
            // 1: the phone is new, an account is made for it (PinInteractor's IsJustRegistered), 0: it has one.
            return Wire.Json(new CheckPhoneDto { Result = known ? 0 : 1, ResultMessage = "pin sent" });
        });

        lk.MapGet("/clientprofile/profile", (HttpRequest r) =>
        {
            var user = User(s, r);
            if (user == null) return SessionExpired();
            lock (s.Gate) return Wire.Json(new ProfileResponseDto { Profile = user.Profile });
        });

        lk.MapPost("/clientprofile/profile", async (HttpRequest r) =>
        {
            var user = User(s, r);
            if (user == null) return SessionExpired();
            var update = await Wire.Read<ProfileDto>(r);
            lock (s.Gate)
            {
                // An e-mail is one account's: another account's e-mail is refused (202).
                if (update?.Mail != null && s.Accounts.Values.Any(a => a != user && string.Equals(a.Profile?.Mail, update.Mail, StringComparison.OrdinalIgnoreCase)))
                    return Error(202, "Пользователь с таким e-mail уже существует");
                var p = user.Profile;
                p.GivenName = update?.GivenName ?? p.GivenName;
                p.Sn = update?.Sn ?? p.Sn;
                p.Patronymic = update?.Patronymic ?? p.Patronymic;
                p.Mail = update?.Mail ?? p.Mail;
                p.Sex = update?.Sex ?? p.Sex;
                p.Birthday = update?.Birthday ?? p.Birthday;
                p.City = update?.City ?? p.City;
                p.Region = update?.Region ?? p.Region;
                p.Subscribes = update?.Subscribes ?? p.Subscribes;
                p.EreceiptFlag = update?.EreceiptFlag ?? p.EreceiptFlag;
                if (update?.LoyaltyFlag > 0) p.LoyaltyFlag = update.LoyaltyFlag;
                return Wire.Json(new ProfileResponseDto { Profile = p });
            }
        });

        lk.MapPut("/clientprofile/createAnotherAccount", async (HttpRequest r) =>
        {
            var user = User(s, r);
            if (user == null) return SessionExpired();
            var profile = await Wire.Read<ProfileDto>(r) ?? new ProfileDto();
            lock (s.Gate)
            {
                profile.TelNumForReg = user.Phone;
                var id = Rng.Next(1000000, 9999999);
                profile.ClientAccountId = id.ToString();
                profile.MagentoAccountId = id;
                user.Profile = profile;
                user.CardNumber = null;
                return Wire.Json(new CreateNewAccountResponseDto { AccessToken = s.Issue(80, user.Phone), Profile = profile });
            }
        });

        lk.MapGet("/clientprofile/subscribes", (HttpRequest r) =>
        {
            if (User(s, r) == null) return SessionExpired();
            return Wire.Json(new SubscriptionsListDto
            {
                SubscriptionTypes = new() { new SubscriptionTypeDto { Id = 1, Title = "Акции и скидки" }, new SubscriptionTypeDto { Id = 2, Title = "Опросы" } },
                SubscriptionCommunicationTypes = new() { new SubscriptionCommunicationDto { Id = 6, Title = "sms" }, new SubscriptionCommunicationDto { Id = 1, Title = "e-mail" }, new SubscriptionCommunicationDto { Id = 3, Title = "mobile_push" } }
            });
        });

        lk.MapGet("/clientprofile/verifyphone", (HttpRequest r) =>
        {
            var user = User(s, r);
            if (user == null) return SessionExpired();
            var phone = State.Digits(Wire.Header(r, "phone"));
            lock (s.Gate)
            {
                if (s.Accounts.TryGetValue(phone, out var other) && other != user) return Error(201, "Телефон привязан к другому аккаунту");
            }
            SendPin(s, phone);
            return Wire.Json(new BasePersonalCabinetResponseDto());
        });

        lk.MapPost("/clientprofile/verifyphone", (HttpRequest r) =>
        {
            var user = User(s, r);
            if (user == null) return SessionExpired();
            var phone = State.Digits(Wire.Header(r, "phone"));
            lock (s.Gate)
            {
                if (!s.Pins.TryGetValue(phone, out var pin)) return Error(304, "Срок действия кода истёк");
                if (pin != Wire.Header(r, "pin")) return Error(303, "Неверный код");
                s.Pins.Remove(phone);
                if (phone != user.Phone)
                {
                    s.Accounts.Remove(user.Phone);
                    foreach (var key in s.Tokens.Where(t => t.Value.Phone == user.Phone).Select(t => t.Key).ToList())
                        s.Tokens[key] = new Session(80, phone);
                    user.Phone = phone;
                    s.Accounts[phone] = user;
                }
                user.Profile.TelNumForReg = phone;
                user.Profile.PhoneConfirmation = true;
                return Wire.Json(new BasePersonalCabinetResponseDto());
            }
        });

        lk.MapPost("/clientprofile/checkAccount", async (HttpRequest r) =>
        {
            if (Level(s, r) < 20) return SessionExpired();
            var request = await Wire.Read<CheckAccountRequestDto>(r);
            lock (s.Gate)
            {
                // With a phone's token (an account that needs an e-mail), the phone joins the e-mail account.
                var account = ByMail(s, request?.Email, request?.Password);
                if (account == null) return Error(402, "Неверный логин или пароль");
                Bind(s, s.AccountOf(Wire.Header(r, "access_token")), account);
                return Wire.Json(new BasePersonalCabinetResponseDto());
            }
        });

        lk.MapGet("/clientauth/logout", (HttpRequest r) =>
        {
            var token = Wire.Header(r, "access_token");
            var forAll = string.Equals(Wire.Header(r, "forAll"), "true", StringComparison.OrdinalIgnoreCase);
            lock (s.Gate)
            {
                if (token == null || !s.Tokens.TryGetValue(token, out var session)) return SessionExpired();
                // Logging out of all devices ends the account's other sessions; the caller's goes on.
                var gone = forAll && session.Phone != null
                    ? s.Tokens.Where(t => t.Value.Phone == session.Phone && t.Key != token).Select(t => t.Key).ToList()
                    : new List<string> { token };
                foreach (var t in gone) s.Tokens.Remove(t);
            }
            return Wire.Json(new LogoutResponseDto("success"));
        });

        lk.MapGet("/clientauth/recoverypassword", () => Wire.Json(new RecoverPasswordResponseDto { Success = true }));

        lk.MapGet("/clientprofile/isExist", (HttpRequest r) =>
        {
            var user = User(s, r);
            if (user == null) return SessionExpired();
            lock (s.Gate) return Wire.Json(new PasswordExistResponseDto { IsExists = !string.IsNullOrEmpty(user.Password) });
        });

        lk.MapPost("/clientprofile/changepassword", (HttpRequest r) =>
        {
            var user = User(s, r);
            if (user == null) return SessionExpired();
            lock (s.Gate)
            {
                if (!string.IsNullOrEmpty(user.Password) && user.Password != Wire.Header(r, "oldpassword")) return Error(302, "Неверный пароль");
                user.Password = Wire.Header(r, "newpassword");
                return Wire.Json(new PasswordExistResponseDto { IsExists = true });
            }
        });

        lk.MapGet("/clientprofile/rgSessionId", (HttpRequest r) =>
            User(s, r) == null ? SessionExpired() : Results.Text(Guid.NewGuid().ToString("N"), "text/plain"));
    }
}
