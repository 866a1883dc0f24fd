/*
 * Three named values, where None comes first and so is the enum's zero default.
 */
namespace Lanmerio.Android.SafeEntrance
{
    public enum SafeEntranceParameter
    {
        None,
        SafeEntrancePrompt,
        EnterPinCodePage
    }
}
