/*
 * Serves tooltips from the cache under one fixed key and falls back to TooltipsService on a miss.
 * Only successful results are saved, for two hours, so a failed fetch is retried on the next call
 * instead of being cached.
 */
using Lanmerio.Common.Base.Errors.Domain;
using System;
using System.Threading.Tasks;
using Lanmerio.Common.Cache;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Tooltips;

public class TooltipsRepository : ITooltipsRepository
{
    private const string Key = "tooltips";
    
    private readonly ITooltipsService _tooltipsService;
    private readonly ICache _cache;
    public TooltipsRepository(ITooltipsService tooltipsService, ICache cache)
    {
        _tooltipsService = tooltipsService;
        _cache = cache;
    }

    public async Task<Result<Tooltip[], DomainError>> GetTooltips()
    {
        var result = await _cache.TryGet<Tooltip[]>(Key);
        if (result != null)
        {
            return Result.Success<Tooltip[], DomainError>(result);
        }
        
        var tooltipdsResult = await _tooltipsService.GetTooltips();
        if (tooltipdsResult.IsSuccess)
        {
            await _cache.Save(Key,  tooltipdsResult.Value, TimeSpan.FromHours(2));
        }
        
        return tooltipdsResult;
    }
}
