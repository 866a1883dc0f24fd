/*
 * Plain greeting record; it has no JsonProperty attributes, so its JSON keys follow the property
 * names.
 */
namespace Lanmerio.Common.LoyaltyProgram.Dtos
{
    public class LoyaltyProgramGreetingDto
    {
        public int Priority { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Slug { get; set; }
    }
}
