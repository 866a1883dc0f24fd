// Stand-in for the app's admin-tool content endpoints (info pages, FAQ, tutorials, the full store
// list, loyalty greetings, feedback, the support chat's messages, count and socket), its live-streams server
// and the New Year game's page.
using Lanmerio.Common.Common;
using Lanmerio.Common.Feedback.DTO;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.InfoPages.DTO;
using Lanmerio.Common.LoyaltyProgram.Dtos;
using Lanmerio.Common.Profile.Stores.Dto;
using Lanmerio.Common.Streams;
using Lanmerio.Common.SupportChat.DTO;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Lanmerio.Backend;

public static class Content
{
    private static FullRegionDto Region(State s, long id)
    {
        var r = s.Seed.Regions.FirstOrDefault(x => x.Id == id) ?? s.Seed.Regions.First();
        return new FullRegionDto { Id = (int)r.Id, CityId = r.Id, Name = r.Name, ExternalId = r.Id, FiasId = r.FiasId.ToString() };
    }

    private static FullStoreDto Store(State s, JObject shop)
    {
        var dto = shop.ToObject<Lanmerio.Common.Ecom.DTO.ShopDto>();
        return new FullStoreDto
        {
            Id = dto.MerchantId,
            ExternalId = dto.MerchantId,
            Name = dto.Name,
            Address = dto.AddressString,
            Phone = "8 800 000-00-00",
            CashlessPayment = true,
            StoreFormat = (string)shop["store_format"],
            Latitude = (double?)shop["lat"],
            Longitude = (double?)shop["lon"],
            Description = "",
            Region = Region(s, (long?)shop["region_id"] ?? 0),
            Services = new() { new FullStoreServiceDto { Id = 1, Name = "Пункт выдачи заказов" } },
            Schedules = new()
            {
                new FullStoreScheduleDto { Weekdays = "workdays", OpenTime = dto.TimeWork?.Workdays?.Open, CloseTime = dto.TimeWork?.Workdays?.Close },
                new FullStoreScheduleDto { Weekdays = "weekends", OpenTime = dto.TimeWork?.Weekends?.Open, CloseTime = dto.TimeWork?.Weekends?.Close }
            }
        };
    }

    public static void Map(RouteGroupBuilder api, WebApplication app, State s)
    {
        // The info pages under the slugs the app asks for (InfoPagesConverter); the profile lists
        // them by position.
        InfoResponseDto Page(InfoPagePosition position, string slug, string title, string content) =>
            new(InfoContentType.Native, null, title, content, null, null, slug) { Position = position, Audience = AudienceType.All };
        api.MapGet("/info-pages", (HttpRequest r) => !Admin.KnownKey(s, r) ? Admin.Unauthorized() : Wire.Json(new List<InfoResponseDto>
        {
            Page(InfoPagePosition.PaymentDelivery, "payment", "Оплата", "Оплатить заказ можно онлайн или при получении."),
            Page(InfoPagePosition.PaymentDelivery, "delivery", "Доставка", "Доставляем с 10:00 до 22:00; от 3000 ₽ бесплатно."),
            Page(InfoPagePosition.RefundExchange, "info", "Обмен", "Обменять товар можно в течение 14 дней."),
            Page(InfoPagePosition.RefundExchange, "refund", "Возврат", "Вернуть товар можно в течение 14 дней."),
            Page(InfoPagePosition.Documents, "loyalty_rules", "Правила программы лояльности", "1 балл = 1 рубль."),
            Page(InfoPagePosition.Documents, "privacy_policy", "Политика конфиденциальности", "Мы бережём ваши данные."),
            Page(InfoPagePosition.Documents, "personal_data_policy", "Обработка персональных данных", "Данные обрабатываются для исполнения заказов."),
            Page(InfoPagePosition.Documents, "offerta", "Публичная оферта", "Условия продажи товаров."),
            Page(InfoPagePosition.Documents, "lanmerio_pay_agreement", "Соглашение Lanmerio Pay", "Условия кошелька Lanmerio Pay."),
            Page(InfoPagePosition.Documents, "lanmerio_pay_memo", "Памятка Lanmerio Pay", "Кошелёк работает как прежде."),
            Page(InfoPagePosition.Documents, "lanmerio_job", "Вакансии", "Приглашаем на работу в магазины Ланмерио."),
            Page(InfoPagePosition.Documents, "gift_card_rules", "Правила подарочных карт", "Подарочная карта действует год с момента покупки."),
            Page(InfoPagePosition.Documents, "giftcardfaq", "Вопросы о подарочных картах", "Баланс карты можно проверить в приложении.")
        }));

        // The FAQ groups of the type asked (FAQType's values: default, employees, loyalty).
        api.MapGet("/faq", (HttpRequest r) => !Admin.KnownKey(s, r) ? Admin.Unauthorized() : Wire.Json(new List<(string Type, FAQResponseDto Group)>
        {
            ("default", new(1, "Заказы", new() { new FAQEntryDto(1, "Как отменить заказ?", "Откройте заказ и нажмите «Отменить»."), new FAQEntryDto(2, "Когда привезут заказ?", "В выбранный интервал доставки.") })),
            ("loyalty", new(2, "Баллы", new() { new FAQEntryDto(3, "Как списать баллы?", "При оформлении заказа укажите, сколько баллов списать.") }))
        }.Where(x => x.Type == (Wire.Query(r, "type") ?? "default")).Select(x => x.Group).ToList()));

        api.MapGet("/tutorials", (HttpRequest r) => !Admin.KnownKey(s, r) ? Admin.Unauthorized() : Wire.Json(new List<TutorialDto>
        {
            new() { ContentType = TutorialContentType.Native, Title = "Как сделать заказ", Description = "Выберите товары, положите их в корзину и оформите заказ." }
        }));

        api.MapGet("/stores", (HttpRequest r) =>
        {
            lock (s.Gate)
            {
                // Self-scan stores: none of these stores has self-scanning.
                if (Wire.Query(r, "scanning") == "true") return Wire.Json(new List<FullStoreDto>());
                return Wire.Json(s.SeedShops.Select(x => Store(s, x)).ToList());
            }
        });

        api.MapGet("/stores/{storeId}", (int storeId) =>
        {
            lock (s.Gate)
            {
                var shop = s.SeedShops.FirstOrDefault(x => (int?)x["merchant_id"] == storeId);
                return shop == null ? Wire.Json(new { error = 404, message = "store not found" }, 404) : Wire.Json(Store(s, shop));
            }
        });

        api.MapGet("/services", () => Wire.Json(new List<FullStoreServiceDto> { new() { Id = 1, Name = "Пункт выдачи заказов" } }));

        api.MapGet("/regions", () => { lock (s.Gate) return Wire.Json(s.Seed.Regions.Select(x => Region(s, x.Id)).ToList()); });

        api.MapGet("/register_greetings", (HttpRequest r) => !Admin.KnownKey(s, r) ? Admin.Unauthorized() : Wire.Json(new List<LoyaltyProgramGreetingDto>
        {
            new() { Priority = 1, Title = "Добро пожаловать!", Description = "Копите баллы за каждую покупку.", Slug = "welcome" }
        }));

        api.MapGet("/feedback/config", (HttpRequest r) => !Admin.KnownKey(s, r) ? Admin.Unauthorized() : Wire.Json(new FeedbackConfigResponseDto(
            new[] { new FeedbackCategory(1, "Работа приложения"), new FeedbackCategory(2, "Заказы") },
            s.Seed.Regions.Select(x => new FeedbackCity((int)x.Id, x.Name, x.FiasId.ToString())).ToArray())));

        api.MapPost("/feedback", async (HttpRequest r) =>
        {
            if (!Admin.KnownKey(s, r)) return Admin.Unauthorized();
            var form = r.HasFormContentType ? await r.ReadFormAsync() : null;
            Console.WriteLine($"Feedback received ({form?.Count ?? 0} fields, {form?.Files.Count ?? 0} files)");
            return Wire.Json(new FeedbackResponseDto { Errors = Array.Empty<FeedbackErrorDto>() });
        });

        api.MapPost("/feedback/attachment", async (HttpRequest r) =>
        {
            if (!Admin.KnownKey(s, r)) return Admin.Unauthorized();
            var file = r.HasFormContentType ? (await r.ReadFormAsync()).Files.FirstOrDefault() : null;
            if (file == null) return Wire.Json(new FeedbackAttachmentResponseDto(0, null, null) { Errors = new[] { new FeedbackErrorDto { Message = "no file" } } }, 400);
            return Wire.Json(new FeedbackAttachmentResponseDto(Random.Shared.Next(1, 1000000), file.ContentType, "https://files.example.org/feedback/" + file.FileName) { Errors = Array.Empty<FeedbackErrorDto>() });
        });

        // Support chat: a message posted to the chat is the operator's to the account of its cmd_id, unseen
        // until that account's chat is opened; the count is the account's operator messages not yet seen.
        api.MapPost("/beesender/mob-app-chat-test", async (HttpRequest r) =>
        {
            var message = await Wire.Read(r) as JObject ?? new JObject();
            message["received_at"] = DateTime.Now;
            message["channel"] = "chat." + message["cmd_id"];
            message["seen"] = false;
            lock (s.Gate) s.ChatMessages.Add(message);
            return Wire.Json(new { success = true });
        });

        api.MapGet("/chat/mssgcount", (HttpRequest r) =>
        {
            var user = Stores.User(s, r);
            if (user == null) return Stores.Unauthorized();
            lock (s.Gate) return Wire.Json(new MessageCountResponseDTO { Count = s.ChatMessages.Count(x => (string)x["channel"] == "chat." + user.Profile?.ClientAccountId && (bool?)x["seen"] == false) });
        });

        // Chat attachments (the file server's base URL, path "/"): the file is kept by name only.
        app.MapPost("/", async (HttpRequest r) =>
        {
            var form = r.HasFormContentType ? await r.ReadFormAsync() : null;
            var file = form?.Files.FirstOrDefault();
            if (file == null) return Wire.Json(new UploadFileResponseDTO { Error = "no file" }, 400);
            return Wire.Json(new UploadFileResponseDTO { Url = "https://files.example.org/chat/" + Guid.NewGuid().ToString("N") + "/" + file.FileName, ContentType = file.ContentType });
        });

        // The chat's socket (Pusher frames): a subscription is confirmed and gets the channel's unseen
        // operator messages (from the queue), now seen; a message the user sends is kept, confirmed as
        // received and answered by the operator (seen in the open chat).
        app.Map("/v2/api/chat/socket", async (HttpContext context) =>
        {
            if (!context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                return;
            }
            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            Task Send(string name, string channel, JObject data) => socket.SendAsync(
                System.Text.Encoding.UTF8.GetBytes(new JObject { ["event"] = name, ["channel"] = channel, ["data"] = data }.ToString(Newtonsoft.Json.Formatting.None)),
                System.Net.WebSockets.WebSocketMessageType.Text, true, CancellationToken.None);
            var buffer = new byte[64 * 1024];
            while (socket.State == System.Net.WebSockets.WebSocketState.Open)
            {
                using var frame = new MemoryStream();
                System.Net.WebSockets.WebSocketReceiveResult result;
                do
                {
                    result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                    frame.Write(buffer, 0, result.Count);
                }
                while (!result.EndOfMessage);
                if (result.MessageType == System.Net.WebSockets.WebSocketMessageType.Close) break;
                var message = JObject.Parse(System.Text.Encoding.UTF8.GetString(frame.ToArray()));
                var channel = (string)message["channel"] ?? (string)message["data"]?["channel"];
                switch ((string)message["event"])
                {
                    case "pusher:subscribe":
                        await Send("pusher_internal:subscription_succeeded", channel, new JObject());
                        List<JObject> queued;
                        lock (s.Gate)
                        {
                            queued = s.ChatMessages.Where(x => (string)x["channel"] == channel && (bool?)x["seen"] == false).ToList();
                            queued.ForEach(x => x["seen"] = true);
                            queued = queued.Select(x => (JObject)x.DeepClone()).ToList();
                        }
                        foreach (var m in queued) await Send("new_message.from_queue", channel, m);
                        break;
                    case "new_message":
                        var data = message["data"] as JObject ?? new JObject();
                        data["channel"] = channel;
                        data["received_at"] = DateTime.Now;
                        lock (s.Gate) s.ChatMessages.Add(data);
                        await Send("response.from_beesender", channel, new JObject { ["id"] = data["id"] });
                        await Send("new_message", channel, new JObject
                        {
                            ["id"] = Guid.NewGuid().ToString(), ["type"] = "text", ["text"] = "Здравствуйте! Оператор ответит в ближайшее время.",
                            ["operator_name"] = "Оператор Ланмерио", ["time"] = DateTime.Now
                        });
                        break;
                }
            }
        });

        app.MapGet("/_test/chat", () => { lock (s.Gate) return Wire.Json(s.ChatMessages); });

        // Live streams of the application asked for: one on air, one planned.
        app.MapGet("/v3/streams", (HttpRequest r) =>
        {
            var application = Wire.Query(r, "applicationId");
            StreamsDtos.StreamDto Stream(string id, string name) => new() { Id = id, Application = application, Name = name, Description = "", PreviewImages = new() { new() { Src = "/previews/" + id + ".jpg" } } };
            return Wire.Json(new StreamsDtos.StreamBlockDto { Status = 200, Body = new StreamsDtos.StreamsDto { AvailableStreams = new() { Stream("s-1", "Готовим ужин") }, PlannedStreams = new() { Stream("s-2", "Сыры к празднику") } } });
        });

        // A stream's player page (the stream is named in the address's fragment, #/translation/{id}, which stays in the page).
        app.MapGet("/sdk/", () => Results.Content("<html><body><h1>Прямой эфир</h1><video controls autoplay></video></body></html>", "text/html; charset=utf-8"));

        // The New Year game's page (its own host, at seed.json's game_url): it plays for the session id in its query (token).
        app.MapGet("/new-year", (HttpRequest r) => Results.Content(Wire.Query(r, "token") is { Length: > 0 }
            ? "<html><body><h1>Новогодняя игра</h1><p>Играйте и выигрывайте баллы!</p></body></html>"
            : "<html><body><h1>Новогодняя игра</h1><p>Откройте игру в приложении</p></body></html>", "text/html; charset=utf-8"));
    }
}
