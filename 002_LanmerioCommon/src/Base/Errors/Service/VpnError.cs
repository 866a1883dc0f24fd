/*
 * Marker service error reported for timeouts and for non-exempt 403 responses.
 */
namespace Lanmerio.Common.Base.Errors.Service
{
	public class VpnError : ServiceError { }
}
