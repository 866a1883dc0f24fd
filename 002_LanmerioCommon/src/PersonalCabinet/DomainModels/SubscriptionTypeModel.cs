/*
 * Mutable subscription type identifier and its title.
 */
namespace Lanmerio.Common.PersonalCabinet.DomainModels;

public class SubscriptionTypeModel
{
    public int Id { get; set; }

    public string Title { get; set; }
}
