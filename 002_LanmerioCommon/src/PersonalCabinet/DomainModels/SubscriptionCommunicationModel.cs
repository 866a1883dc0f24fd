/*
 * Read-only pairing of a communication type id and its title, fixed at construction.
 */
namespace Lanmerio.Common.PersonalCabinet.DomainModels;

public class SubscriptionCommunicationModel
{
    public SubscriptionCommunicationModel(int id, string title)
    {
        Id = id;
        Title = title;
    }

    public int Id { get; }

    public string Title { get; }
}
