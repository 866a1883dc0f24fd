/*
 * Builds Refit API clients that serialize with Json.NET using camelCase property names, from
 * either a base URL or an existing HttpClient.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Refit;

namespace Lanmerio.Common.Common
{
    public static class RefitExtensions
    {
        public static T For<T>(string hostUrl)
        {
            return RestService.For<T>(hostUrl, GetNewtonsoftJsonRefitSettings());
        }

        public static T For<T>(HttpClient client)
        {
            return RestService.For<T>(client, GetNewtonsoftJsonRefitSettings());
        }

        public static RefitSettings GetNewtonsoftJsonRefitSettings()
        {
            // A new settings object is built on each call; with this resolver a property named
            // ProductId is written as productId.
            return new RefitSettings(
                new NewtonsoftJsonContentSerializer(
                    new JsonSerializerSettings
                    {
                        ContractResolver = new CamelCasePropertyNamesContractResolver()
                    }));
        }
    }
}
