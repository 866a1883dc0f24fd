/*
 * Serves info pages, FAQs and tutorials from an in-memory cache, falling back to the API with a
 * token from the admin authorizer and saving what the API returns. Info pages are cached
 * unfiltered under one key and filtered by the current user's audience on every read. Login and
 * logout events clear that key, so the next InfoPages call refetches. FAQ and tutorial caches are
 * not cleared by these handlers. API and token errors are turned into domain errors.
 */
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Cache;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages.ServiceErrors;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Extensions;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.InfoPages;

public class InfoPagesRepository : IInfoPagesRepository
{
    private readonly IInfoPagesApi _api;
    private readonly IAdminToolAuthorizer _authorizer;
    private readonly IRequestExecutor _requestExecutor;
    private readonly IMemoryCache _cache;
    private readonly IUserContext _userContext;

    private const string INFO_CACHE_KEY = "info_pages_cache";
    private const string FAQ_CACHE_KEY = "faq_cache_{0}";
    private const string TUTORIALS_CACHE_KEY = "tutorials_cache";

    public InfoPagesRepository(IInfoPagesApi api,
        IAdminToolAuthorizer authorizer,
        IRequestExecutor requestExecutor,
        IMemoryCache cache,
        IUserContext userContext)
    {
        _api = api;
        _authorizer = authorizer;
        _requestExecutor = requestExecutor;
        _cache = cache;
        _userContext = userContext;

        // Both handlers clear only the info page list; FAQ and tutorial entries outlive a change
        // of user.
        _userContext.AfterLoggedIn += () =>
        {
            _cache.Remove(INFO_CACHE_KEY);
            return Task.CompletedTask;
        };

        _userContext.AfterLoggedOut += () =>
        {
            _cache.Remove(INFO_CACHE_KEY);
            return Task.CompletedTask;
        };
    }

    /// <summary>
    /// Goes through InfoPages, so the cache and audience filter apply; a slug absent from the
    /// filtered list gives UnknownError, not a dedicated not-found error.
    /// </summary>
    public async Task<Result<Models.InfoPage, DomainError>> InfoPage(string slug)
    {
        var infoPages = await InfoPages().ConfigureAwait(false);
        
        if (infoPages.IsFailure)
        {
            return Result.Failure<Models.InfoPage, DomainError>(infoPages.Error);
        }
        
        // The first match wins if two pages share a slug.
        var infoPage = infoPages.Value.FirstOrDefault(x => x.Slug == slug);

        if (infoPage == null)
        {
            return Result.Failure<Models.InfoPage, DomainError>(new UnknownError());
        }

        return Result.Success<Models.InfoPage, DomainError>(infoPage);
    }

    public async Task<Result<List<Models.InfoPage>, DomainError>> InfoPages()
    {
        var cacheResult = await _cache.TryGet<List<DTO.InfoResponseDto>>(INFO_CACHE_KEY).ConfigureAwait(false);
        
        // An empty cached list counts as a miss, so the API is queried again.
        if (cacheResult.IsNotNullOrEmpty())
        {
            // The cached list is the unfiltered API response, so the audience filter must run here
            // too.
            return Result.Success<List<Models.InfoPage>, DomainError>(cacheResult.Where(IsForCurrentAudience).Select(InfoPageMapper.ToModel).ToList());
        }

        var tokenResult = await _authorizer.UdidKey().ConfigureAwait(false);
        if (tokenResult.IsFailure)
        {
            return Result.Failure<List<Models.InfoPage>, DomainError>(tokenResult.Error.ToBaseDomainError());
        }

        var result = await _requestExecutor.Execute(async t => await _api.InfoPages(tokenResult.Value, t))
            .ConfigureAwait(false);

        // Tap stores the full DTO list before Bind filters it, so the cache holds pages for every
        // audience and later reads filter per profile.
        result = await result.Tap(async x => { await _cache.Save(INFO_CACHE_KEY, x).ConfigureAwait(false); })
            .Bind(dtos => Task.FromResult(Result.Success<List<DTO.InfoResponseDto>, ServiceError>(dtos
                .Where(dto =>
                {
                    // Without a profile only Clients and All pages are shown; with one, the
                    // profile decides through IsAudienceOf.
                    var profile = _userContext.Profile;
                    return profile is null
                        ? dto.Audience is Common.AudienceType.Clients or Common.AudienceType.All
                        : profile.IsAudienceOf(dto.Audience);
                })
                .ToList())))
            .ConfigureAwait(false);

        // Service errors from the request or token step become domain errors here.
        return result.Map(dto => dto.Select(InfoPageMapper.ToModel).ToList(), err => err.ToBaseDomainError());
    }

    /// <summary>
    /// Each FAQType has its own cache entry; FAQType.Default reads and writes "faq_cache_Default".
    /// </summary>
    public async Task<Result<Models.FAQ, DomainError>> FAQ(FAQType type = FAQType.Default)
    {
        var cacheResult =
            await _cache.TryGet<DTO.FAQResponseDto>(string.Format(FAQ_CACHE_KEY, type.ToString())).ConfigureAwait(false);

        // Only a null lookup is a miss; the value stored is a single DTO, not a list.
        if (cacheResult != null)
        {
            return Result.Success<Models.FAQ, DomainError>(InfoPageMapper.ToModel(cacheResult));
        }
        
        var tokenResult = await _authorizer.UdidKey().ConfigureAwait(false);
        if (tokenResult.IsFailure)
        {
            return Result.Failure<Models.FAQ, DomainError>(tokenResult.Error.ToNoFAQDataError());
        }

        // An empty response fails with NoFaqDataError before Tap, so nothing is cached. Otherwise
        // only the first DTO is cached and mapped, and any other items are dropped.
        return (await (await _requestExecutor.Execute(async t => await _api.FAQ(tokenResult.Value, type, t))
                .ConfigureAwait(false))
            .Ensure(x => x.Count != 0, new NoFaqDataError())
            .Tap(async x =>
            {
                await _cache.Save(string.Format(FAQ_CACHE_KEY, type.ToString()), x.First()).ConfigureAwait(false);
            }).ConfigureAwait(false))
            .Map(x => x.First())
            .Map(dto => InfoPageMapper.ToModel(dto), err => err.ToNoFAQDataError());
    }

    public async Task<Result<List<Models.Tutorial>, DomainError>> Tutorials()
    {
        var cacheResult =
            await _cache.TryGet<List<DTO.TutorialDto>>(TUTORIALS_CACHE_KEY).ConfigureAwait(false);

        // A null check is enough here because Ensure below keeps an empty list from ever being
        // saved.
        if (cacheResult != null)
        {
            return Result.Success<List<Models.Tutorial>, DomainError>(cacheResult
                .Select(x => InfoPageMapper.ToModel(x))
                .ToList());
        }

        var tokenResult = await _authorizer.UdidKey().ConfigureAwait(false);
        if (tokenResult.IsFailure)
        {
            return Result.Failure<List<Models.Tutorial>, DomainError>(tokenResult.Error.ToNoTutorialsDataError());
        }

        return (await (await _requestExecutor.Execute(async t => await _api.Tutorials(tokenResult.Value, t))
                .ConfigureAwait(false))
            .Ensure(x => x.Count != 0, new NoTutorialsDataError())
            .Tap(async x =>
            {
                await _cache.Save(TUTORIALS_CACHE_KEY, x).ConfigureAwait(false);
            }).ConfigureAwait(false))
            .Map(dto => dto
                .Select(x => InfoPageMapper.ToModel(x))
                .ToList(), err => err.ToNoTutorialsDataError());
    }

    /// <summary>
    /// Same audience rule as the inline lambda in InfoPages; a change to one must be mirrored in
    /// the other.
    /// </summary>
    private bool IsForCurrentAudience(DTO.InfoResponseDto dto)
    {
        var profile = _userContext.Profile;
        return profile is null
            ? dto.Audience is Common.AudienceType.Clients or Common.AudienceType.All
            : profile.IsAudienceOf(dto.Audience);
    }
}
