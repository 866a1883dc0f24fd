// Stand-in for the app's payment-side servers: gift-card balance, saved bank cards (processing),
// the cashback wallet balance and its transactions. Nothing here moves money.
using Lanmerio.Common.Cashback.DTO;
using Lanmerio.Common.Cashback.Transactions.Dto;
using Lanmerio.Common.Profile.GiftCards.Infrastructure;
using Lanmerio.Common.Profile.UserCards.DTO;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Lanmerio.Backend;

public static class Pay
{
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

        // Saved bank cards: none are bound; binding opens the processing page, which binds nothing.
        app.MapGet("/api/getTokenList", () => Wire.Json(new TokenListResponseDto { Code = 0, Message = "OK", Cards = new() }));
        app.MapPost("/api/createTokenValidate", async (HttpRequest r) =>
        {
            var request = await Wire.Read<CreateTokenRequestDto>(r);
            return Wire.Json(new CreateTokenResponseDto { Code = 0, Message = "OK", Cards = new(), RefNumber = request?.RefNumber, ExtTxnId = Guid.NewGuid().ToString("N"), TokenUrl = Orders.PaymentPage + "card" });
        });
        app.MapPost("/api/deleteToken", async (HttpRequest r) =>
        {
            var request = await Wire.Read<DeleteTokenRequestDto>(r);
            return Wire.Json(new DeleteTokenResponseDto { Code = 0, Message = "OK", Cards = new(), RefNumber = request?.RefNumber });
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
