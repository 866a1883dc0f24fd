/*
 * Visibility of the app: Foreground after a resume, Background after a pause.
 */
namespace Lanmerio.Common.Common
{
	public enum ApplicationState
	{
		Foreground,
		Background
	}
}
