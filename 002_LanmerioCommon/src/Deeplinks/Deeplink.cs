namespace Lanmerio.Common.Deeplinks;

/// <summary>
/// Where a promotion or banner leads: the kind of screen and the id of what it shows there (a
/// category id or code, a product code); the id is empty for screens that need none.
/// </summary>
public class Deeplink
{
	public Deeplink(DeeplinkType type, string id)
	{
		Type = type;
		Id = id;
	}

	public DeeplinkType Type { get; }

	public string Id { get; }
}
