/*
 * Keeps the last phone, email and sign-up data entered during registration or login in an injected
 * cache under three fixed keys, and writes each of them with the same seven-day lifetime. The two
 * string getters turn a missing entry into an empty string. The sign-up getter passes a missing
 * entry on as null.
 */
using Lanmerio.Common.Cache;
using Lanmerio.Common.PersonalCabinet.DomainModels;

namespace Lanmerio.Common.PersonalCabinet.Interactors;

public class AuthorizationCacheInteractor
{
    private readonly ICache _cache;
    private readonly TimeSpan _cacheLifeTime;
    
    public AuthorizationCacheInteractor(ICache cache)
    {
        _cache = cache;
        // Every save call in this class passes this lifetime, whichever of the three keys it
        // writes.
        _cacheLifeTime = TimeSpan.FromDays(7);
    }

    /// <summary>
    /// Последний вводимый номер телефона в режиме регистрации/авторизации
    /// </summary>
    public async Task<string> GetPhone()
        => await _cache.TryGet<string>("CachedPhone")
            .ConfigureAwait(false)
           ?? string.Empty;

    /// <summary>
    /// Последний вводимый email в режиме регистрации/авторизации
    /// </summary>
    public async Task<string> GetEmail()
        => await _cache.TryGet<string>("CachedEmail")
            .ConfigureAwait(false)
           ?? string.Empty;

    public Task<SignUpCachedData?> GetSignUpCache()
        => _cache.TryGet<SignUpCachedData>("CachedSignUpData");

    public Task SavePhone(string phone)
        => _cache.Save("CachedPhone", phone, _cacheLifeTime);

    public Task SaveEmail(string email)
        => _cache.Save("CachedEmail", email, _cacheLifeTime);

    public Task SaveSignUpCache(SignUpCachedData data)
        => _cache.Save("CachedSignUpData", data, _cacheLifeTime);

    /// <summary>
    /// Clearing writes an empty string rather than removing the key, so GetPhone afterwards returns
    /// the same empty string as when nothing was ever cached.
    /// </summary>
    public Task ClearPhone()
        => _cache.Save("CachedPhone", string.Empty, _cacheLifeTime);
}
