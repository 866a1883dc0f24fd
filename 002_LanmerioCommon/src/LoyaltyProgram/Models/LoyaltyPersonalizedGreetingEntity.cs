
/*
 * Holds the title and message of a personalized greeting. Both are fixed at construction and never
 * change.
 */
namespace Lanmerio.Common.LoyaltyProgram.Models
{
    public class LoyaltyPersonalizedGreetingEntity
    {
        public LoyaltyPersonalizedGreetingEntity(string title, string greetingMessage)
        {
            Title = title;
            GreetingMessage = greetingMessage;
        }

        public string Title { get; }
        
        public string GreetingMessage { get; }
    }
}
