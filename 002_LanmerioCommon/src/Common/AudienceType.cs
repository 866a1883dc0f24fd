using System.Runtime.Serialization;

namespace Lanmerio.Common.Common
{
	/// <summary>
	/// Which users a piece of content is meant for.
	/// </summary>
	public enum AudienceType
	{
		[EnumMember(Value = "none")]
		None,
		[EnumMember(Value = "all")]
		All,
		[EnumMember(Value = "anonymous")]
		Anonymous,
		[EnumMember(Value = "registered")]
		Registered,
		[EnumMember(Value = "clients")]
		Clients,
		[EnumMember(Value = "employees")]
		Employees
	}
}
