/*
 * Icon shown in a snackbar; ShowSnackbar uses Attention when no icon is given.
 */
namespace Lanmerio.Common.Common
{
	public enum SnackbarImage
	{
		None,
		NoImage,
		Attention,
		Error,
		Success,
		Warning
	}
}
