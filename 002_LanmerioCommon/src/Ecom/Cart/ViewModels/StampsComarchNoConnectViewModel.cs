/*
 * Screen telling the user that stamps cannot be withdrawn right now. It returns the user's choice
 * through the parameter's TaskCompletionSource: continuing gives true and closing gives false.
 * TrySetResult keeps the first result, so when Dispose sets false after a choice, nothing changes.
 * A screen disposed without any choice still completes with false.
 */
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;

namespace Lanmerio.Common.Ecom.Cart.ViewModels;

public class StampsComarchNoConnectViewModel : ScreenViewModel<StampsComarchNoConnectViewModel.Parameter>
{
    public string TitleText => "Списать марки в данный момент\nневозможно";
    public string DescriptionText => "Сервис скоро будет восстановлен";
    public string ContinueText => "Продолжить без списания";

    public UICommand CloseCommand { get; } = new UICommand();

    public StampsComarchNoConnectViewModel(BrokerToken parameter) : base(parameter)
    {
    }

    public void ContinueWithoutWithdrawalTapped()
    {
        Argument.TaskCompletionSource.TrySetResult(true);
        CloseCommand.Trigger();
    }

    public void OnClose()
    {
        Argument.TaskCompletionSource.TrySetResult(false);
        CloseCommand.Trigger();
    }

    public override void Dispose()
    {
        base.Dispose();
        Argument.TaskCompletionSource.TrySetResult(false);
    }

    public sealed class Parameter : BrokeredParameter<bool>
    {
        /// <summary>
        /// Passes a default CancellationToken, which can never be canceled.
        /// </summary>
        public Parameter() : base(default(CancellationToken))
        {
        }
    }
}
