namespace Lanmerio.Common.LoyaltyProgram.Managers;

/// <summary>
/// Phone status codes that UserContext.PhoneStatus holds as a plain int.
/// </summary>
public static class SetUpUserStatus
{
    public const int Exist = 1;
}
