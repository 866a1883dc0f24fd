/*
 * Form a loyalty card is rolled out in: virtual or plastic.
 */
namespace Lanmerio.Common.LoyaltyProgram.Enums;

public enum LoyaltyCardRolloutType
{
    Virtual,
    Plastic
}
