// Stand-in for the app's feedback-form server: categories, topics and fields from seed.json; a
// case sent is kept (/_test/feedback reads them). A case on the account-deletion topic deletes the
// account it names.
using Lanmerio.Common.DynamicFeedback.Dto;
using Lanmerio.Common.DynamicFeedback.Responses;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Lanmerio.Backend;

public static class Feedback
{
    private const string AccountDeletionTopic = "e888f4c1-70fe-403a-aa89-9e0f9d1b0c13";

    public static void Map(RouteGroupBuilder ecom, WebApplication app, State s)
    {
        ecom.MapGet("/feedback/is-active", () => Wire.Json(new IsFeedbackActiveDto { IsActive = true }));

        ecom.MapGet("/feedback/categories", () =>
        {
            lock (s.Gate) return Wire.Json(new FeedbackCategoriesResponse { ServiceWelcomeText = "Мы ответим в течение суток", Categories = s.Seed.FeedbackCategories });
        });

        ecom.MapGet("/feedback/fields", (HttpRequest r) =>
        {
            var id = Wire.Query(r, "service_crm_id");
            lock (s.Gate)
            {
                var topic = s.Seed.FeedbackCategories.SelectMany(c => c.Topics ?? new()).FirstOrDefault(t => t.ServiceCrmId.ToString() == id)
                            ?? s.Seed.FeedbackCategories.SelectMany(c => c.Topics ?? new()).First();
                return Wire.Json(new FeedbackFieldsResponse { Fields = topic.Fields, ServiceQualityHint = topic.ServiceQualityHint });
            }
        });

        ecom.MapGet("/feedback/cities", () =>
        {
            lock (s.Gate)
            {
                return Wire.Json(new FeedbackCitiesResponse
                {
                    Cities = s.Seed.Regions.Select(region => new City
                    {
                        Id = region.Id,
                        LkpTown = region.Name,
                        Shops = s.SeedShops.Where(x => (long?)x["region_id"] == region.Id).Select(x => new Shop
                        {
                            Id = (long)x["merchant_id"],
                            SiteCrmId = Guid.Empty,
                            CityId = region.Id,
                            Site = (string)x["name"],
                            SiteLabel = (string)x["address_string"]
                        }).ToList()
                    }).ToList()
                });
            }
        });

        ecom.MapGet("/feedback/channels", () => Wire.Json(new FeedbackChannelsResponse
        {
            CommunicationMethods = new() { new PreferredCommunicationMethod { Id = 1, Code = 1, Name = "Телефон" }, new PreferredCommunicationMethod { Id = 2, Code = 2, Name = "E-mail" } }
        }));

        ecom.MapPost("/feedback/files", async (HttpRequest r) =>
        {
            var files = r.HasFormContentType ? (await r.ReadFormAsync()).Files : null;
            return Wire.Json((files?.ToList() ?? new()).Select((f, i) => new FeedbackUploadFilesResponse { Id = i + 1, Name = f.FileName, Url = "https://files.example.org/" + Guid.NewGuid().ToString("N") }).ToList());
        });

        ecom.MapPost("/feedback/respond", async (HttpRequest r) =>
        {
            var body = await Wire.Read(r) as JObject ?? new JObject();
            lock (s.Gate)
            {
                var caseNumber = "CAS-" + (s.FeedbackCases.Count + 1).ToString("D6");
                body["case_number"] = caseNumber;
                s.FeedbackCases.Add(body);
                var topic = s.Seed.FeedbackCategories.SelectMany(c => c.Topics ?? new()).FirstOrDefault(t => t.Id == (long?)body["ServiceCrmId"] || t.Id == (long?)body["topic_id"]);
                if (topic?.ServiceCrmId.ToString() == AccountDeletionTopic)
                {
                    var account = s.Accounts.Values.FirstOrDefault(a => a.Profile?.ClientAccountId == (string)body["ClientAccountId"]);
                    if (account != null)
                    {
                        s.Accounts.Remove(account.Phone);
                        Console.WriteLine($"Account +{account.Phone} deleted on request {caseNumber}");
                    }
                }
                return Wire.Json(new FeedbackRespondResponse { CaseNumber = caseNumber, Description = "Обращение зарегистрировано", InformerText = $"Номер обращения {caseNumber}" });
            }
        });

        app.MapGet("/_test/feedback", () => { lock (s.Gate) return Wire.Json(s.FeedbackCases); });
    }
}
