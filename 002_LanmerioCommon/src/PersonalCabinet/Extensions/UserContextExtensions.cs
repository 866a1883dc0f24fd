/*
 * Extension checks on ProfileModel. One decides from gender and birth date whether the user has
 * reached retirement age. The other decides whether the user belongs to a given audience.
 */
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.PersonalCabinet.DomainModels;

namespace Lanmerio.Common.PersonalCabinet.Extensions;

public static class UserContextExtensions
{
    /// <summary>
    /// For each gender the rows run from MinValue to MaxValue with no gap between midnight dates.
    /// Each row gives the age threshold for birthdays from From to To inclusive.
    /// </summary>
    private static readonly IEnumerable<(Gender Gender, DateTime From, DateTime To, decimal RetirementAge)> _retirementAgeRules = new List<(Gender, DateTime, DateTime, decimal)>
    {
        (Gender.Female, DateTime.MinValue, new(1963, 12, 31), 55),
        (Gender.Female, new(1964, 1, 1), new(1964, 12, 31), 55.5m),
        (Gender.Female, new(1965, 1, 1), new(1965, 12, 31), 56.5m),
        (Gender.Female, new(1966, 1, 1), new(1966, 12, 31), 58),
        (Gender.Female, new(1967, 1, 1), new(1967, 12, 31), 59),
        (Gender.Female, new(1968, 1, 1), DateTime.MaxValue, 60),
        (Gender.Male, DateTime.MinValue, new(1958, 12, 31), 60),
        (Gender.Male, new(1959, 1, 1), new(1959, 12, 31), 60.5m),
        (Gender.Male, new(1960, 1, 1), new(1960, 12, 31), 61.5m),
        (Gender.Male, new(1961, 1, 1), new(1961, 12, 31), 63),
        (Gender.Male, new(1962, 1, 1), new(1962, 12, 31), 64),
        (Gender.Male, new(1963, 1, 1), DateTime.MaxValue, 65),
    };

    public static bool IsRetiredUser(this ProfileModel profile)
    {
        // A null or default birthday counts as not retired.
        if (profile.Birthday is not null && profile.Birthday != default)
        {
            var age = DateTime.Now.Date.GetYearsFromDate(profile.Birthday.Value);

            // Any gender other than Male or Female uses a flat threshold of 60.
            if (profile.Gender != Gender.Male && profile.Gender != Gender.Female)
            {
                return age >= 60;
            }

            // Example: a female born 1965-06-15 matches the 56.5 row. The bounds are midnight
            // dates, so a birthday with a time of day on a To date falls between rows, and First
            // then throws.
            var retirementAgeRule = _retirementAgeRules
                .First(rule => rule.Gender == profile.Gender && profile.Birthday.Value >= rule.From && profile.Birthday.Value <= rule.To);

            return age >= retirementAgeRule.RetirementAge;
        }

        return false;
    }

    /// <summary>
    /// All matches every profile regardless of employee status.
    /// </summary>
    public static bool IsAudienceOf(this ProfileModel profile, AudienceType audience)
    {
        if (audience == AudienceType.All)
        {
            return true;
        }

        // Parsed as (audience == Employees) == IsLanmerioEmployee. Employees matches staff, and any
        // other non-All audience matches non-staff.
        return audience == AudienceType.Employees == profile.IsLanmerioEmployee;
    }
}
