namespace Lanmerio.Common.Common
{
	/// <summary>
	/// Kind of an alert button: it picks the button's slot in the dialog.
	/// </summary>
	public enum ActionType
	{
		Positive,
		Negative,
		Destructive,
		Close,
		OnNext
	}
}
