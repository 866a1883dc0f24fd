// Stand-in for the app's payment-side servers: gift-card balance and shop, saved bank cards (processing),
// the cashback wallet balance and its transactions. Nothing here moves money.
using Lanmerio.Common.Cashback.DTO;
using Lanmerio.Common.Cashback.Transactions.Dto;
using Lanmerio.Common.Profile.GiftCards.Infrastructure;
using Lanmerio.Common.Profile.UserCards;
using Lanmerio.Common.Profile.UserCards.DTO;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Lanmerio.Backend;

public static class Pay
{
    private static readonly Random Rng = new();

    public static void Map(WebApplication app, State s)
    {
        // Gift cards: a card number of 19 digits with PIN 1234 holds 1000 RUB; anything else is unknown.
        app.MapGet("/loyalty-gift-card-service/balance", (HttpRequest r) =>
        {
            if (Auth.User(s, r) == null) return Auth.SessionExpired();
            var number = State.Digits(Wire.Header(r, "code"));
            if (number.Length != 19 || Wire.Header(r, "pin") != "1234")
                return Wire.Json(new GiftCardDataDTO { ErrorCode = 1, ErrorText = "Карта не найдена или неверный PIN" }, 400);
            return Wire.Json(new GiftCardDataDTO { Amount = 1000, ExpiryDate = DateTime.Today.AddYears(1) });
        });

        // The gift card shop (its own host, at its root): a card of 1000 RUB; buying one shows its number and PIN.
        app.MapGet("/", () => Results.Content("<html><body><h1>Подарочные карты</h1><p>Карта на 1000 ₽</p><a href=\"/buy\">Купить карту</a></body></html>", "text/html; charset=utf-8"));
        app.MapGet("/buy", () => Results.Content($"<html><body><h1>Ваша подарочная карта</h1><p>Номер {Rng.NextInt64(1000000000000000000, long.MaxValue)}, PIN 1234, 1000 ₽</p></body></html>", "text/html; charset=utf-8"));

        // Saved bank cards of the account whose cabinet id (magentoClientAccountID) a request names (customerId,
        // or refNumber "id^time"): binding opens the processing page, whose link saves a card and returns to
        // the callback URL.
        Account Customer(string id) => s.Accounts.Values.FirstOrDefault(a => a.Profile?.MagentoAccountId.ToString() == id?.Split('^')[0]);
        app.MapGet("/api/getTokenList", (HttpRequest r) =>
        {
            lock (s.Gate) return Wire.Json(new TokenListResponseDto { Code = 0, Message = "OK", Cards = Customer(Wire.Query(r, "customerId"))?.BankCards.ToList() ?? new() });
        });
        app.MapPost("/api/createTokenValidate", async (HttpRequest r) =>
        {
            var request = await Wire.Read<CreateTokenRequestDto>(r);
            var page = Orders.PaymentPage + "card?ref=" + Uri.EscapeDataString(request?.RefNumber ?? "") + "&callback=" + Uri.EscapeDataString(request?.CallbackUrl ?? "");
            return Wire.Json(new CreateTokenResponseDto { Code = 0, Message = "OK", Cards = new(), RefNumber = request?.RefNumber, ExtTxnId = Guid.NewGuid().ToString("N"), TokenUrl = page });
        });
        app.MapGet("/ecom/payment/card", (HttpRequest r) =>
            Results.Content($"<html><body><h1>Новая карта</h1><a href=\"/ecom/payment/card/save{r.QueryString}\">Сохранить карту</a></body></html>", "text/html; charset=utf-8"));
        app.MapGet("/ecom/payment/card/save", (HttpRequest r) =>
        {
            lock (s.Gate)
            {
                var user = Customer(Wire.Query(r, "ref"));
                if (user == null) return Wire.Json(new { error = 404, message = "customer not found" }, 404);
                var id = user.BankCards.Select(c => c.Id + 1).DefaultIfEmpty(1).Max();
                user.BankCards.Add(new CardDto { Id = id, Pan = $"220000******{Rng.Next(1000, 10000)}", Description = "Мир", Scheme = CardSchemeType.MIRC });
                return Results.Redirect(Wire.Query(r, "callback") is { Length: > 0 } back ? back : Orders.PaymentPage + "card");
            }
        });
        app.MapPost("/api/deleteToken", async (HttpRequest r) =>
        {
            var request = await Wire.Read<DeleteTokenRequestDto>(r);
            lock (s.Gate)
            {
                var user = Customer(request?.RefNumber);
                user?.BankCards.RemoveAll(c => c.Id.ToString() == request.TokenId);
                return Wire.Json(new DeleteTokenResponseDto { Code = 0, Message = "OK", Cards = user?.BankCards.ToList() ?? new(), RefNumber = request?.RefNumber });
            }
        });

        // Cashback wallet: the balance of the session's account.
        app.MapPost("/balance", async (HttpRequest r) =>
        {
            var body = await Wire.Read(r) as JObject;
            lock (s.Gate)
            {
                var user = s.AccountOf((string)body?["session_token_id"]);
                if (user == null) return Wire.Json(new CashbackBalanceDto { TxnRspCode = "401", Code = "unauthorized" }, 401);
                return Wire.Json(new CashbackBalanceDto { TxnRspCode = "00", AvlBalCurrency = "RUB", AvlBalAmount = user.Cashback.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), PanDisplay = "2200 **** **** 0017", Code = "OK" });
            }
        });

        app.MapGet("/ts/transactions", (HttpRequest r) =>
            Auth.User(s, r) == null ? Auth.SessionExpired() : Wire.Json(new TransactionsResponseDto { Transactions = new(), Summary = new() }));

        app.MapGet("/ts/transactions/{transactionId}", (HttpRequest r, long transactionId) =>
            Auth.User(s, r) == null ? Auth.SessionExpired() : Wire.Json(new { error = 404, message = "transaction not found" }, 404));
    }
}
