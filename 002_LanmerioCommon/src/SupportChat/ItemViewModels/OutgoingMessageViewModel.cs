/*
 * Shows a message the user sent. It maps the cached delivery state onto three display states and
 * wires the row's resend button to the owning chat's resend command.
 */
using System;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.SupportChat.Models;

namespace Lanmerio.Common.SupportChat.ItemViewModels;

/// <summary>
/// A message of the user; a message that failed to send offers the resend dialog of its chat.
/// </summary>
public class OutgoingMessageViewModel : BaseMessageViewModel
{
    public enum MessageSendStatus
    {
        InProgress,
        Sent,
        Error
    }

    public OutgoingMessageViewModel(SupportChatViewModel chatViewModel, CacheMessage message, MessageLayoutType layout)
        : base(message, layout)
    {
        // Tapping resend triggers the chat's OpenResendCommand with this row. The subscription
        // goes into Disposables, so it ends with the row.
        ResendCommand.Subscribe(_ => chatViewModel.OpenResendCommand.Trigger(this)).AddTo(Disposables);
    }

    public UICommand ResendCommand { get; } = new();

    /// <summary>
    /// Sent and Error map one to one; any other cached status, InProgress included, shows as
    /// InProgress.
    /// </summary>
    public MessageSendStatus Status => Message.Status switch
    {
        MessageStatusType.Sent => MessageSendStatus.Sent,
        MessageStatusType.Error => MessageSendStatus.Error,
        _ => MessageSendStatus.InProgress
    };

    public override void OnMessageUpdated()
    {
        base.OnMessageUpdated();
        RaisePropertyChanged(nameof(Status));
    }
}
