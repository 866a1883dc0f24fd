using System;

namespace Lanmerio.Common.Common
{
	/// <summary>
	/// One-time key of a parameter held by the <see cref="DataBroker"/>; travels in navigation arguments.
	/// </summary>
	public class BrokerToken
	{
		public Guid Token { get; set; }
	}
}
