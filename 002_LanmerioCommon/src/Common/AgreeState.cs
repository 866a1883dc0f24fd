namespace Lanmerio.Common.Common
{
	/// <summary>
	/// The answer a dialog gives back.
	/// </summary>
	public enum AgreeState
	{
		None,
		Yes,
		No,
		Ok,
		Agree,
		Disagree,
		NotSelected,
		NotDecided,
		NoButtonClicked,
		Cancel,
		Cancelled,
		Canceled,
		Error
	}
}
