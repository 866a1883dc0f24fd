/*
 * Shows a choice to resend or delete one cached support chat message, and acts on that choice only
 * when the screen is disposed. Resend and Delete each record the choice and trigger CloseCommand.
 * Dispose first runs the base teardown, then starts the matching message manager call on a
 * background task without waiting for it.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.SupportChat.Models;

namespace Lanmerio.Common.SupportChat;

public class SupportChatSendErrorViewModel : ScreenViewModel
{
	private readonly Parameter _parameter;
	private readonly SupportChatMessageManager _messageManager;

	/// <summary>
	/// Stays Nothing if CloseCommand fires without Resend or Delete, so Dispose then leaves the
	/// message untouched.
	/// </summary>
	private SelectedAction _selectedAction = SelectedAction.Nothing;
	public string Title => "Сообщение не отправлено";
	public string ResendText => "Повторить отправку";
	public string DeleteText => "Удалить сообщение";

	public UICommand CloseCommand { get; } = new UICommand();
	public UICommand ResendCommand { get; } = new UICommand();
	public UICommand DeleteCommand { get; } = new UICommand();

	public SupportChatSendErrorViewModel(Parameter parameter, SupportChatMessageManager messageManager)
	{
		_parameter = parameter;
		_messageManager = messageManager;

		ResendCommand.Subscribe(_ =>
		{
			_selectedAction = SelectedAction.Resend;
			CloseCommand.Trigger();
		}).AddTo(CloseDisposable);
		DeleteCommand.Subscribe(_ =>
		{
			_selectedAction = SelectedAction.Delete;
			CloseCommand.Trigger();
		}).AddTo(CloseDisposable);
	}

	public override void Dispose()
	{
		base.Dispose();
		// The manager call runs after base.Dispose and via Task.Run, so Dispose never waits on it;
		// SafeFireAndForget keeps a failed call from surfacing here.
		switch(_selectedAction)
		{
			case SelectedAction.Resend:
				Task.Run(() => _messageManager.ResendMessage(_parameter.Message)).SafeFireAndForget();
				break;
			case SelectedAction.Delete:
				Task.Run(() => _messageManager.DeleteMessage(_parameter.Message)).SafeFireAndForget();
				break;
		}
	}
	private enum SelectedAction
	{
		Nothing,
		Resend,
		Delete
	}
	/// <summary>
	/// Wraps the message the dialog acts on; Dispose passes the same instance to the manager.
	/// </summary>
	public class Parameter
	{
		public CacheMessage Message { get; }

		public Parameter(CacheMessage message)
			=> Message = message;
	}
}
