/*
 * Sets a MaterialButton's checked state even when it isn't checkable, by making it checkable only
 * for the assignment and then restoring the flag.
 */
using Google.Android.Material.Button;

namespace Lanmerio.Android.Common.UiExtensions;

public static class MaterialButtonExtensions
{
    public static void ForceChecked(this MaterialButton button, bool check)
    {
        if (button.Checkable)
        {
            button.Checked = check;
        }
        else
        {
            button.Checkable = true;
            button.Checked = check;
            button.Checkable = false;
        }
    }
}
