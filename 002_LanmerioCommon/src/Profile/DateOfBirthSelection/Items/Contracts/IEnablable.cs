/*
 * Exposes one settable IsEnabled flag for date selector items.
 */
namespace Lanmerio.Common.Profile.DateOfBirthSelection.Items.Contracts;

public interface IEnablable
{
    bool IsEnabled { get; set; }
}
