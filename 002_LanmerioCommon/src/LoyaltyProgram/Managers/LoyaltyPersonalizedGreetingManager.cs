/*
 * Decides whether a loyalty-program greeting should be shown and keeps the greeting to display.
 * The two setup methods fill a shared categories object from the user context, and
 * GreetingShouldBeShown requires both a stored preference flag and one of those categories.
 * LoadGreetingsToCacheIfNeeded sends the categories to the service, takes the lowest-priority
 * greeting, replaces tags in its texts and caches the mapped result. Run the setup methods before
 * loading, since both the gate and the request read the categories.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CSharpFunctionalExtensions;
using Microsoft.Maui.Storage;
using Lanmerio.Common.AdminTool.Tags;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.LoyaltyProgram.Dtos;
using Lanmerio.Common.LoyaltyProgram.Mappers;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.LoyaltyProgram.Services;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Extensions;

namespace Lanmerio.Common.LoyaltyProgram.Managers;

public class LoyaltyPersonalizedGreetingManager : ILoyaltyPersonalizedGreetingsManager, INotifyPropertyChanged
{
    /// <summary>
    /// The stored value reads as false when absent, so nothing is shown until
    /// SetGreetingShouldBeShown(true) runs.
    /// </summary>
    private const string LoyaltyGreetingShouldBeShownKey = "LoyaltyGreetingShouldBeShownKey";
    
    private readonly IUserContext _userContext;
    private readonly ILoyaltyPersonalizedGreetingsService _personalizedGreetingsService;
    private readonly ITagsReplacer _tagsReplacer;

    /// <summary>
    /// Mutable and passed as-is to the service; setting its flags raises no PropertyChanged.
    /// </summary>
    private readonly LoyaltyUserCategoriesEntity _userCategories;
    
    private bool GreetingShouldBeShownToUserCategory => _userCategories.IsOldUser || _userCategories.IsRetired;
    
    /// <summary>
    /// Retired wins over old user; with neither flag set this still reports ExistingCustomer.
    /// </summary>
    public ILoyaltyPersonalizedGreetingsManager.GreetingType GreetingFor =>
        _userCategories.IsRetired 
            ? ILoyaltyPersonalizedGreetingsManager.GreetingType.Retired
            : ILoyaltyPersonalizedGreetingsManager.GreetingType.ExistingCustomer;

    private LoyaltyPersonalizedGreetingEntity _cachedGreeting;

    public LoyaltyPersonalizedGreetingManager(IUserContext userContext,
        ILoyaltyPersonalizedGreetingsService personalizedGreetingsService,
        ITagsReplacer tagsReplacer)
    {
        _userContext = userContext;
        _personalizedGreetingsService = personalizedGreetingsService;
        _tagsReplacer = tagsReplacer;

        _userCategories = new LoyaltyUserCategoriesEntity();
        
        // Seeding a default means GetPersonalizedGreeting returns a value even before any load.
        _cachedGreeting = GetDefaultGreeting();
    }
    
    public void TrySetupGreetingForOldUsers()
    {
        // Any phone status other than Exist marks the user as old.
        bool isUserOld = _userContext.PhoneStatus != SetUpUserStatus.Exist;

        _userCategories.IsOldUser = isUserOld;
    }
    
    public void TrySetupGreetingForRetiredUsers()
    {
        // A missing profile counts as not retired.
        bool isUserRetired = _userContext.Profile?.IsRetiredUser() ?? false;

        _userCategories.IsRetired = isUserRetired;
    }
    
    public void SetGreetingShouldBeShown(bool shouldBeShown)
    {
        Preferences.Set(LoyaltyGreetingShouldBeShownKey, shouldBeShown);
        
        OnPropertyChanged(nameof(GreetingShouldBeShown));
    }
    
    public async Task LoadGreetingsToCacheIfNeeded()
    {
        if (!GreetingShouldBeShown)
            return;
        
        Result<IEnumerable<LoyaltyProgramGreetingDto>, DomainError> result =
            await _personalizedGreetingsService.GetGreetingAsync(_userCategories);

        // On failure, and on an empty list below, the earlier cached greeting stays.
        if (result.IsFailure)
            return;
        
        // Lowest Priority value wins, e.g. priorities 3, 1, 2 pick 1; OrderBy is stable, so ties
        // keep the service's order.
        LoyaltyProgramGreetingDto? mainGreetingItem = result.Value
            .OrderBy(greeting => greeting.Priority)
            .FirstOrDefault();

        if (mainGreetingItem == null)
            return;
        
        // Tags are replaced on the DTO itself before mapping.
        mainGreetingItem.Title = _tagsReplacer.Replace(mainGreetingItem.Title);

        mainGreetingItem.Description = _tagsReplacer.Replace(mainGreetingItem.Description);

        _cachedGreeting = LoyaltyProgramMappers.Map(mainGreetingItem);
    }
    
    public LoyaltyPersonalizedGreetingEntity? GetPersonalizedGreeting() 
        => _cachedGreeting;
    
    public bool GreetingShouldBeShown => IsGreetingShouldBeShown && GreetingShouldBeShownToUserCategory;
    private bool IsGreetingShouldBeShown => Preferences.Get(LoyaltyGreetingShouldBeShownKey, false);

    private LoyaltyPersonalizedGreetingEntity GetDefaultGreeting() 
        => new("Спасибо, что присоединились к программе лояльности", "");

    public event PropertyChangedEventHandler? PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
