/*
 * Declares a Refit call to the admin greetings endpoint, authorised by the Authorization header
 * rather than the access_token header.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.LoyaltyProgram.Dtos;
using Refit;

namespace Lanmerio.Common.LoyaltyProgram.Services.Infrastructure;

public interface ILoyaltyProgramAdminApi
{
    /// <summary>
    /// CollectionFormat.Csv joins slugs into one query value; for example, the values a and b are
    /// sent as slugs=a,b.
    /// </summary>
    [Get("/register_greetings")]
    Task<IEnumerable<LoyaltyProgramGreetingDto>> GetGreetingsForTheUser(
        [Header("Authorization")] string authToken,
        [Query(CollectionFormat.Csv)] string[] slugs,
        CancellationToken token);
}
