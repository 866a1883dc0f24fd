/*
 * Account deletion outcome; default value zero is Failure.
 */
namespace Lanmerio.Common.Profile;

public enum DeletionResult
{
    Failure,
    DeclinedByUser,
    Success,
}
