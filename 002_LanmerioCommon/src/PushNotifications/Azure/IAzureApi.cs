/*
 * Refit client that registers or updates one device installation with an Azure push service,
 * passing the SAS token as the Authorization header.
 */
using Lanmerio.Common.PushNotifications.DTO;
using Refit;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.PushNotifications.Azure;

public interface IAzureApi
{
    [Headers("Content-Type: application/json", "x-ms-version: 2015-01")]
    [Put("/installations/{id}?api-version=2015-01")]
    Task<HttpResponseMessage> RegisterInstallation(string id, [Header("Authorization")] string sasToken, [Body] AzureRegistrationDto request, CancellationToken cancellationToken = default);
}
