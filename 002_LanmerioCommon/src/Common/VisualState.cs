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
		Empty,
		// The same states under the names the screens use.
		Loading = InProgress,
		LOADING = InProgress,
		Progress = InProgress,
		Ready = Default,
		Idle = Default,
		Normal = Default,
		NormalState = Default,
		Content = Default,
		CONTENT = Default,
		MainContent = Default,
		Data = Default,
		DataReceived = Default,
		Success = Default,
		ERROR = Error,
		FatalError = Error,
		ConnectionError = Error,
		NoData = Empty,
		StateEmpty = Empty,
		ActiveContent = Default,
		Placeholder = InProgress,
		NotAuthorized = Error,
		BrowserMask = InProgress
	}
}
