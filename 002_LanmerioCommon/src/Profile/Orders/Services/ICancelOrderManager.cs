/*
 * Order cancellation prompts: confirm, choose a reason from the given options, or show that
 * cancelling is refused.
 */
namespace Lanmerio.Common.Profile.Orders.Services;

using System.Threading.Tasks;
using Lanmerio.Common.Common;
using Lanmerio.Common.Profile.Orders.Dto;

public interface ICancelOrderManager
{
    Task<AgreeState>                      AskDoYouWantToCancelOrder();
    Task<AskForOrderCancellationReasonViewModel.Result> AskForOrderCancellationReason(PossibleOrderCancellationReasonsDto reasons);
    Task<AgreeState>                      ShowOrderCannotBeCanceled();
}
