/*
 * Contract for the personalized greeting: which user category it is for, whether it should be
 * shown, setting it up for old or retired users, caching the greetings, and returning the current
 * greeting or null.
 */
using System.Threading.Tasks;
using Lanmerio.Common.LoyaltyProgram.Models;

namespace Lanmerio.Common.LoyaltyProgram.Managers;

public interface ILoyaltyPersonalizedGreetingsManager
{
    /// <summary>
    /// Which user category the greeting is for.
    /// </summary>
    enum GreetingType
    {
        ExistingCustomer,
        Retired
    }

    GreetingType GreetingFor { get; }

    bool GreetingShouldBeShown { get; }

    void TrySetupGreetingForOldUsers();

    void TrySetupGreetingForRetiredUsers();

    void SetGreetingShouldBeShown(bool shouldBeShown);

    Task LoadGreetingsToCacheIfNeeded();

    LoyaltyPersonalizedGreetingEntity? GetPersonalizedGreeting();
}
