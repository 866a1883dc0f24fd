using Android.Views.InputMethods;
using Android.Widget;
using Lanmerio.Android.Common.UiExtensions;

namespace Lanmerio.Android.Extensions;

public static class KeyboardExtensions
{
    /// <summary>
    /// Focuses the field and shows the keyboard for it, even when the user hasn't tapped it.
    /// </summary>
    public static void ForceFocusKeyboard(this EditText editText)
    {
        editText.ShowKeyboardForced(ShowFlags.Forced);
    }

    /// <summary>
    /// Takes the focus from the field and hides its keyboard.
    /// </summary>
    public static void ForceUnfocusKeyboard(this EditText editText)
    {
        editText.ClearFocus();
        editText.HideKeyboard(editText.Context);
    }
}
