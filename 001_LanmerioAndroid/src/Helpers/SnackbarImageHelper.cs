/*
 * Maps a snackbar image kind to its drawable resource id: Error gets the warning icon, Attention
 * and Warning share the problem icon, and any other value gets the done icon.
 */
using Lanmerio.Common.Common;

namespace Lanmerio.Android.Helpers;

public static class SnackbarImageHelper
{
    public static int GetImageId(SnackbarImage image)
    {
        return image switch
        {
            SnackbarImage.Error => Resource.Drawable.ic_snack_warning,
            SnackbarImage.Attention => Resource.Drawable.ic_snack_problem,
            SnackbarImage.Warning => Resource.Drawable.ic_snack_problem,
            _ => Resource.Drawable.ic_snack_done
        };
    }
}
