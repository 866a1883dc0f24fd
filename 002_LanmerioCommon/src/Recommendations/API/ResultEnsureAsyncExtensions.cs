using System;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Recommendations.API;

/// <summary>
/// Ensure with a plain check and an error that takes an await to build (e.g. reading a response
/// body).
/// </summary>
internal static class ResultEnsureAsyncExtensions
{
    public static async Task<Result<T, E>> EnsureAsync<T, E>(this Result<T, E> result, Func<T, bool> predicate, Func<T, Task<E>> errorFactory)
    {
        if (result.IsFailure || predicate(result.Value))
        {
            return result;
        }

        return Result.Failure<T, E>(await errorFactory(result.Value).ConfigureAwait(false));
    }
}
