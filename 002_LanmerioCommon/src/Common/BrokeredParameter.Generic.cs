using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.Common
{
	/// <summary>
	/// A brokered parameter through which the opened screen hands a result back to the screen that
	/// opened it and waits in <see cref="WaitForResultAsync"/>. Cancelling the token cancels the wait.
	/// </summary>
	public abstract class BrokeredParameter<TResult> : BrokeredParameter
	{
		protected BrokeredParameter()
		{
		}

		protected BrokeredParameter(CancellationToken cancellationToken)
		{
			cancellationToken.Register(() => TaskCompletionSource.TrySetCanceled(cancellationToken));
		}

		public TaskCompletionSource<TResult> TaskCompletionSource { get; } = new TaskCompletionSource<TResult>(TaskCreationOptions.RunContinuationsAsynchronously);

		public Task<TResult> WaitForResultAsync() => TaskCompletionSource.Task;
	}
}
