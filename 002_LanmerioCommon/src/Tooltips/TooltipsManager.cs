/*
 * Narrows the repository's tooltips down to the ones this user should see. The admin context
 * decides from the first tooltip's ShowCount whether to show the popup at all. Price-checker
 * tooltips are then dropped when that feature targets another audience, and Marks tooltips are
 * dropped unless the stamps balance is shown. Each remaining tooltip must match the profile's
 * audience. An empty outcome at any stage becomes NoDataError, while repository failures pass
 * through unchanged.
 */
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Extensions;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Tooltips;

public class TooltipsManager : ITooltipsManager
{
    private readonly IAdminContext _adminContext;
    private readonly IUserContext _userContext;
    private readonly ITooltipsRepository _tooltipsRepository;

    public TooltipsManager(IAdminContext adminContext, IUserContext userContext, ITooltipsRepository tooltipsRepository)
    {
        _adminContext = adminContext;
        _userContext = userContext;
        _tooltipsRepository = tooltipsRepository;
    }
    
    public async Task<Result<Tooltip[], DomainError>> GetTooltips()
    {
        var result = await _tooltipsRepository.GetTooltips();

        if (result.IsSuccess) 
        {
            var tooltips = result.Value;
            
            // Only the first tooltip's ShowCount is consulted, and that single answer applies to
            // the whole set.
            var shouldRemoveAll = tooltips.IsNullOrEmpty() ||
                                  _adminContext.ShouldShowTooltipPopup(tooltips[0].ShowCount) == false;
            if (shouldRemoveAll)
            {
                return Result.Failure<Tooltip[], DomainError>(new NoDataError());
            }

            // Price-checker tooltips go only when three things hold: the feature is on, a specific
            // audience other than None is configured, and the user's audience differs from it. A
            // missing profile also counts as differing.
            var shouldRemovePricecheckerTooltips = _adminContext.AppConfig?.PriceCheckerEnabled == true &&
                                                   _userContext.Profile?.Audience !=
                                                   _adminContext.AppConfig?.PricecheckerAudience &&
                                                   _adminContext.AppConfig?.PricecheckerAudience != AudienceType.None;
            if (shouldRemovePricecheckerTooltips)
            {
                tooltips = tooltips.Where(x => x.Target != TooltipTargetType.PriceChecker).ToArray();
            }

            var shouldShowStampsBalance = _adminContext.AppConfig?.StampsConfig?.ShowStampsBalance == true;
            if (shouldShowStampsBalance == false)
            {
                tooltips = tooltips.Where(x => x.Target != TooltipTargetType.Marks).ToArray();
            }

            // Without a profile no tooltip passes, which ends in NoDataError below.
            tooltips = tooltips
                .Where(x => _userContext.Profile?.IsAudienceOf(x.Audience) ?? false)
                .ToArray();
            
            return tooltips.Length != 0
                ? Result.Success<Tooltip[], DomainError>(tooltips)
                : Result.Failure<Tooltip[], DomainError>(new NoDataError());
        }
        else
        {
            return result;
        }
    }
}
