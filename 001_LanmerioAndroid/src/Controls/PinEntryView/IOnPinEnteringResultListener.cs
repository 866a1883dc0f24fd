/*
 * Receives the string produced when PIN entry finishes.
 */
namespace Lanmerio.Android.Controls.PinEntryView;

internal interface IOnPinEnteringResultListener
{
	void OnResult(string result);
}
