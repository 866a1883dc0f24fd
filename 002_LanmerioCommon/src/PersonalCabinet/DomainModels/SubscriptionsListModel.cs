/*
 * Domain form of the subscription reference lists: the available types and the communication
 * types.
 */
namespace Lanmerio.Common.PersonalCabinet.DomainModels;

public class SubscriptionsListModel
{
    public List<SubscriptionTypeModel> SubscriptionTypes { get; set; }

    public List<SubscriptionCommunicationModel> SubscriptionCommTypes { get; set; }
}
