// Stand-in for the app's loyalty server (card, QR code, points balance, history, transfers,
// enrolment, blocking, social status).
using Lanmerio.Common.Cashback.Wallet.DTO;
using Lanmerio.Common.LoyaltyProgram.Dtos;
using Lanmerio.Common.LoyaltyProgram.Dtos.Balance;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using LoyaltyTransactionDetailsDto = Lanmerio.Common.LoyaltyProgram.Dtos.TransactionDetailsDto;

namespace Lanmerio.Backend;

public static class Loyalty
{
    private static readonly Random Rng = new();

    private static IResult Error(int code, string message, int status = 400) =>
        Wire.Json(new PointsTransferResponseDto { Error = code, Msg = message, Message = message }, status);

    private static string NewCardNumber() => "2775" + Rng.NextInt64(100000000000, 999999999999);

    /// <summary>A plastic card as its owner types it: 13 digits and a 3-digit CVC.</summary>
    private static bool Plastic(string number, string cvc) =>
        number?.Length == 13 && number.All(char.IsDigit) && cvc?.Length == 3 && cvc.All(char.IsDigit);

    /// <summary>Any other card: the answer the app reads as a wrong number or CVC (403).</summary>
    private static IResult WrongCard() => Wire.Json(new LoyaltyProgramBlockCardResponseDto { Error = 1, Message = "Неверный номер карты или CVC" }, 403);

    /// <summary>A points operation in its wire form ("type": ER purchase, PF points received or, negative, given away; "products" for its details).</summary>
    private static void AddOperation(Account user, string type, decimal points, decimal total, string comment)
    {
        var operation = new JObject
        {
            ["transactionId"] = Rng.NextInt64(1000000, 9999999),
            ["trnNo"] = Guid.NewGuid().ToString("N").Substring(0, 12),
            ["accountId"] = user.Profile?.ClientAccountId,
            ["type"] = type,
            ["date"] = DateTime.Now,
            ["totalValue"] = total,
            ["points"] = points,
            ["pointsBalances"] = new JArray(new JObject { ["pointType"] = "Points", ["pointTypeName"] = "Баллы", ["points"] = points }),
            ["channel"] = "M",
            ["comments"] = comment,
            ["products"] = new JArray()
        };
        operation.ToObject<LoyaltyProgramPurchaseDto>();
        user.Purchases.Insert(0, operation);
    }

    public static void Map(RouteGroupBuilder loyalty, RouteGroupBuilder admin, State s)
    {
        // Wallet passes of the loyalty card (served by the admin tool): a link that adds the pass.
        admin.MapGet("/wallet/loyalty/android/check", (HttpRequest r) =>
        {
            var user = Auth.User(s, r);
            if (user == null) return Auth.SessionExpired();
            lock (s.Gate) return Wire.Json(new PassCheckAndroidDTO { Code = 0, Message = "OK", CanAdd = user.CardNumber != null && !user.CardBlocked });
        });

        admin.MapGet("/wallet/loyalty/android", (HttpRequest r) =>
        {
            var user = Auth.User(s, r);
            if (user == null) return Auth.SessionExpired();
            lock (s.Gate)
            {
                if (user.CardNumber == null) return Wire.Json(new PassAndroidDTO { Code = 404, Message = "Карта не найдена" }, 404);
                return Wire.Json(new PassAndroidDTO { Code = 0, Message = "OK", AddUrl = "https://pay.example.org/save/" + user.CardNumber });
            }
        });

        admin.MapGet("/wallet/cashback/android", (HttpRequest r) =>
            Auth.User(s, r) == null ? Auth.SessionExpired() : Wire.Json(new PassAndroidDTO { Code = 404, Message = "Кошелёк не подключён" }, 404));

        loyalty.MapGet("/balance", (HttpRequest r) =>
        {
            var user = Auth.User(s, r);
            if (user == null) return Auth.SessionExpired();
            lock (s.Gate)
            {
                if (user.CardNumber == null) return Wire.Json(new LoyaltyProgramBalanceResponseDto { Status = "NEED_REGISTRATION" });
                return Wire.Json(new LoyaltyProgramBalanceResponseDto
                {
                    IdentifierNumber = user.CardNumber,
                    Status = user.CardFraud ? "CLOSED_BY_FRAUD" : user.CardBlocked ? "BLOCKED" : "ACTIVE",
                    RedemptionEnabled = !user.CardBlocked && !user.CardFraud,
                    SalesEnabled = !user.CardBlocked && !user.CardFraud,
                    Balance = new LoyaltyProgramBalanceDetailsDto
                    {
                        Balances = new[]
                        {
                            new LoyaltyProgramBalanceDetailsItemDto { PointsType = "AUCH_PT", PointsTypeName = "Баллы", Points = user.Points, BalanceDate = DateTime.Now }
                        }
                    }
                });
            }
        });

        loyalty.MapGet("/qr", (HttpRequest r) =>
        {
            var user = Auth.User(s, r);
            if (user == null) return Auth.SessionExpired();
            lock (s.Gate)
            {
                if (user.CardNumber == null || user.CardBlocked) return Error(404, "Карта не найдена", 404);
                return Wire.Json(new LoyaltyProgramQrCodeResponseDto { QrCode = user.CardNumber + DateTime.UtcNow.ToString("HHmm") });
            }
        });

        loyalty.MapGet("/social-status", (HttpRequest r) =>
        {
            var user = Auth.User(s, r);
            if (user == null) return Auth.SessionExpired();
            return Wire.Json(new LoyaltyProgramSocialStatusResponseDto { Code = "FLAG_SOCIAL", Value = false, Segments = Array.Empty<LoyaltyProgramSocialStatusSegmentDto>() });
        });

        loyalty.MapPost("/profile/enrollment", async (HttpRequest r) =>
        {
            var user = Auth.User(s, r);
            if (user == null) return Auth.SessionExpired();
            var request = await Wire.Read<LoyaltyCardRolloutDto>(r);
            if (!string.IsNullOrEmpty(request?.CardNumber) && !Plastic(request.CardNumber, request.CvcCode))
                return WrongCard();
            lock (s.Gate)
            {
                var plastic = State.Digits(request?.CardNumber);
                user.CardNumber ??= string.IsNullOrEmpty(plastic) ? NewCardNumber() : plastic;
                user.CardBlocked = false;
                var id = Rng.Next(100000, 999999);
                user.Profile.LoyaltyId = id.ToString();
                user.Profile.LoyaltyFlag = 1;
                return Wire.Json(new LoyaltyEnrollmentDto { LoyaltyId = id });
            }
        });

        loyalty.MapPost("/card-blocking", (HttpRequest r) =>
        {
            var user = Auth.User(s, r);
            if (user == null) return Auth.SessionExpired();
            lock (s.Gate) user.CardBlocked = true;
            return Wire.Json(new LoyaltyProgramBlockCardResponseDto());
        });

        loyalty.MapPost("/card-merge", (HttpRequest r) =>
        {
            var user = Auth.User(s, r);
            if (user == null) return Auth.SessionExpired();
            // With no number the account gets a new virtual card; its points stay.
            var number = Wire.Header(r, "identifierNo")?.Replace(" ", "");
            if (!string.IsNullOrEmpty(number) && !Plastic(number, Wire.Header(r, "identifierSecretNo")))
                return WrongCard();
            lock (s.Gate)
            {
                user.CardNumber = string.IsNullOrEmpty(number) ? NewCardNumber() : number;
                user.CardBlocked = false;
            }
            return Wire.Json(new LoyaltyProgramBlockCardResponseDto());
        });

        loyalty.MapGet("/history", (HttpRequest r) =>
        {
            var user = Auth.User(s, r);
            if (user == null) return Auth.SessionExpired();
            lock (s.Gate) return Wire.Json(user.Purchases);
        });

        loyalty.MapGet("/transaction-details/{transactionId}", (HttpRequest r, string transactionId) =>
        {
            var user = Auth.User(s, r);
            if (user == null) return Auth.SessionExpired();
            lock (s.Gate)
            {
                var operation = user.Purchases.FirstOrDefault(x => (string)x["transactionId"] == transactionId || (string)x["trnNo"] == transactionId);
                if (operation == null) return Error(404, "Операция не найдена", 404);
                // The operation's own fields (total, points balances, products) with the card, currency and names.
                var details = operation.ToObject<LoyaltyTransactionDetailsDto>();
                details.CurrencyCode = "RUB";
                details.IdentifierNo = user.CardNumber;
                details.TypeName = (string)operation["type"] == "ER" ? "Покупка" : "Начисление баллов";
                details.LocationName = int.TryParse(details.Location, out var shop) ? s.Shop(shop).Name : null;
                return Wire.Json(details);
            }
        });

        loyalty.MapGet("/points-expiration", (HttpRequest r) =>
        {
            var user = Auth.User(s, r);
            if (user == null) return Auth.SessionExpired();
            lock (s.Gate)
            {
                var burning = Math.Floor(user.Points / 10);
                return Wire.Json(burning <= 0
                    ? new List<LoyaltyExpirationPointsResponseDto>()
                    : new List<LoyaltyExpirationPointsResponseDto> { new() { Points = burning, PointType = ExpirationPointType.Points, ExpirationDate = DateTime.Today.AddDays(30) } });
            }
        });

        loyalty.MapGet("/delayed-points", (HttpRequest r) =>
            Auth.User(s, r) == null ? Auth.SessionExpired() : Wire.Json(new LoyaltyDelayedPointsDTO()));

        loyalty.MapPost("/transfer", (HttpRequest r) =>
        {
            var user = Auth.User(s, r);
            if (user == null) return Auth.SessionExpired();
            var to = State.Digits(Wire.Header(r, "phoneNo"));
            if (!int.TryParse(Wire.Header(r, "pointsAmount"), out var amount) || amount <= 0) return Error(1, "Неверное количество баллов");
            if (Wire.Header(r, "pointsType") == "STAMP_PT") return Error(2, "Недостаточно марок");
            lock (s.Gate)
            {
                if (!s.Accounts.TryGetValue(to, out var recipient) || recipient.CardNumber == null) return Error(302, "Получатель не участвует в программе лояльности", 200);
                if (recipient == user) return Error(4, "Нельзя перевести баллы самому себе");
                if (user.Points < amount) return Error(2, "Недостаточно баллов");
                user.Points -= amount;
                recipient.Points += amount;
                AddOperation(user, "PF", -amount, 0, "Перевод баллов на номер +" + to);
                AddOperation(recipient, "PF", amount, 0, "Перевод баллов от +" + user.Phone);
            }
            return Wire.Json(new PointsTransferResponseDto { Msg = "OK", Message = "OK" });
        });

        loyalty.MapPost("/transferfund", (HttpRequest r) =>
        {
            var user = Auth.User(s, r);
            if (user == null) return Auth.SessionExpired();
            if (!int.TryParse(Wire.Header(r, "pointsAmount"), out var amount) || amount <= 0) return Error(1, "Неверное количество баллов");
            lock (s.Gate)
            {
                if (user.Points < amount) return Error(2, "Недостаточно баллов");
                user.Points -= amount;
                AddOperation(user, "PF", -amount, 0, "Перевод баллов в благотворительный фонд");
            }
            return Wire.Json(new PointsTransferResponseDto { Msg = "OK", Message = "OK" });
        });
    }
}
