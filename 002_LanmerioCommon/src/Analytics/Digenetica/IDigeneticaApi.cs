/*
 * Refit client that posts an already serialized JSON string as the event body.
 */
using Refit;

namespace Lanmerio.Common.Analytics.Digenetica;

internal interface IDigeneticaApi
{
    [Post("/api/event_log")]
    Task TrackEvent([Body(BodySerializationMethod.Default)] string json, [Header("Content-Type")] string contentType = "application/json");
}
