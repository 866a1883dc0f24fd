namespace Lanmerio.Common.Common
{
	/// <summary>
	/// Transfers data between view models.
	/// </summary>
	public interface IDataBroker
	{
		BrokerToken Push<T>(T data) where T : BrokeredParameter;

		T Pop<T>(BrokerToken tokenContainer) where T : BrokeredParameter;
	}
}
