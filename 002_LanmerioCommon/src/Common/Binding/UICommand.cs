using System.Reactive;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Common.Common.Binding
{
	/// <summary>
	/// A command without a value.
	/// </summary>
	public class UICommand : UICommand<Unit>
	{
		/// <summary>
		/// Triggers on the main thread, where the subscribed views run.
		/// </summary>
		public Task TriggerAsync()
		{
			return MainThread.InvokeOnMainThreadAsync(Trigger);
		}
	}
}
