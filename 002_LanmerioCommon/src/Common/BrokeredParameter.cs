namespace Lanmerio.Common.Common
{
	/// <summary>
	/// Base of the parameters handed to a screen through the <see cref="IDataBroker"/>.
	/// </summary>
	public abstract class BrokeredParameter
	{
	}
}
