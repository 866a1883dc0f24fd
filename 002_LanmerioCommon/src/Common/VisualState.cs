namespace Lanmerio.Common.Common
{
	/// <summary>
	/// Shared screen states; screens with more states declare their own nested VisualState.
	/// </summary>
	public enum VisualState
	{
		Default,
		InProgress,
		Error,
		Empty
	}
}
