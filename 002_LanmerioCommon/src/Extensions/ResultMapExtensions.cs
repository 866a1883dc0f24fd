namespace CSharpFunctionalExtensions;

/// <summary>
/// Maps the value and the error of a result in one call: a service turns its API answer into a
/// model and its transport error into a domain error.
/// </summary>
public static class ResultMapExtensions
{
    public static Result<K, E2> Map<T, K, E, E2>(this Result<T, E> result, Func<T, K> map, Func<E, E2> mapError)
    {
        return result.IsSuccess
            ? Result.Success<K, E2>(map(result.Value))
            : Result.Failure<K, E2>(mapError(result.Error));
    }

    public static async Task<Result<K, E2>> MapAsync<T, K, E, E2>(this Result<T, E> result, Func<T, Task<K>> map, Func<E, E2> mapError)
    {
        return result.IsSuccess
            ? Result.Success<K, E2>(await map(result.Value).ConfigureAwait(false))
            : Result.Failure<K, E2>(mapError(result.Error));
    }
}
