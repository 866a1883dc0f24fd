/*
 * Subscription entry with an optional id, communication and subscription types, a start date and
 * an optional end date.
 */
namespace Lanmerio.Common.PersonalCabinet.DomainModels;

public class SubscriptionModel
{
    public int? Id { get; set; }

    public SubscriptionCommunicationModel CommunicationType { get; set; }

    public SubscriptionTypeModel Type { get; set; }

    public DateTime StartDate { get; set; }

    public DateTime? EndDate { get; set; }
}
