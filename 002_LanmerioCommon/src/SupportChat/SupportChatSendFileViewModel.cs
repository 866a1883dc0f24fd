/*
 * Shows a file send error and reports the user's answer to whoever opened the screen. Start wires
 * a debounced Resend that closes the screen and records Yes. Dispose then completes the
 * parameter's TaskCompletionSource with the recorded answer.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.SupportChat;

public sealed class SupportChatSendFileViewModel : ScreenViewModel<SupportChatSendFileViewModel.Parameter>
{
	public UICommand CloseCommand { get; } = new UICommand();
	public UICommand ResendCommand { get; } = new UICommand();

	/// <summary>
	/// Keeps AgreeState's default unless ResendCommand runs.
	/// </summary>
	private AgreeState _result;

	public SupportChatSendFileViewModel(BrokerToken brokerToken) : base(brokerToken)
	{
	}
	public string Title => "Файл не отправлен";
	public string ResendText => "Отправить другой файл";
	public string DeleteText => "Отправить позже";
	public string ErrorText => Argument.Error;

	public override async Task Start()
	{
		await base.Start();
		ResendCommand.PerformDebouncingTask(() =>
		{
			CloseCommand.Trigger();
			_result = AgreeState.Yes;
			return Task.CompletedTask;
		}).Subscribe().AddTo(CloseDisposable);
	}

	public override void Dispose()
	{
		base.Dispose();
		// TrySetResult rather than SetResult, so a repeated Dispose or an already completed source
		// does not throw.
		Argument.TaskCompletionSource.TrySetResult(_result);
	}

	public sealed class Parameter : BrokeredParameter<AgreeState>
	{
		public Parameter(string error)
			=> Error = error;

		public string Error { get; }
	}
}
