/*
 * Internal Refit client posting one ready-made JSON event string to /event as a buffered body,
 * UTF-8 JSON by default.
 */
using System.Threading.Tasks;
using Refit;

namespace Lanmerio.Common.Analytics.Digenetica
{
    internal interface IDigeneticaApi
    {
        [Post("/event")]

        Task<dynamic> TrackEvent([Body(true)] string eventJson, [Header("Content-Type")] string contentType = "application/json;charset=UTF-8");
    }
}
