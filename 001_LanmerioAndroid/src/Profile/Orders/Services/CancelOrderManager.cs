/*
 * Shows the three order-cancellation dialogs on the UI thread and returns each dialog's answer as
 * a task. Each method creates its fragment through the injected FragmentFactory, shows it on the
 * current AppCompatActivity's support fragment manager and returns the fragment's Execute task. If
 * there is no current activity, or it is not an AppCompatActivity, the task completes at once with
 * a default answer and no dialog is shown.
 */
using System.Threading.Tasks;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.Profile.Orders;
using Lanmerio.Common.Profile.Orders.Dto;
using Lanmerio.Common.Profile.Orders.Services;
using Microsoft.Maui.ApplicationModel;
using Platform = Microsoft.Maui.ApplicationModel.Platform;

namespace Lanmerio.Android.Profile.Orders.Services
{
  internal sealed class CancelOrderManager : ICancelOrderManager
  {
    private readonly FragmentFactory _fragmentFactory;

    public CancelOrderManager(FragmentFactory fragmentFactory)
    {
      _fragmentFactory = fragmentFactory;
    }

    /// <summary>
    /// InvokeOnMainThreadAsync runs the fragment work on the UI thread. The returned task completes
    /// only when the inner Execute task completes with the user's choice. Without a suitable
    /// activity the answer is NoButtonClicked.
    /// </summary>
    public Task<AgreeState> AskDoYouWantToCancelOrder() =>
      MainThread.InvokeOnMainThreadAsync(
        () =>
        {
          if (Platform.CurrentActivity is AppCompatActivity activity)
          {
            var askDoYouWantToCancelOrderFragment = _fragmentFactory.Instantiate<AskDoYouWantToCancelOrderFragment>();

            askDoYouWantToCancelOrderFragment.Show(activity.SupportFragmentManager, null);

            return askDoYouWantToCancelOrderFragment.Execute();
          }

          return Task.FromResult(AgreeState.NoButtonClicked);
        });

    public Task<AskForOrderCancellationReasonViewModel.Result> AskForOrderCancellationReason(PossibleOrderCancellationReasonsDto reasons) =>
      MainThread.InvokeOnMainThreadAsync(
        () =>
        {
          if (Platform.CurrentActivity is AppCompatActivity activity)
          {
            var askForOrderCancellationReasonFragment = _fragmentFactory.Instantiate<AskForOrderCancellationReasonFragment>();
            // The reasons are passed through the Arguments bundle, which Android keeps for the
            // fragment if it is recreated.
            askForOrderCancellationReasonFragment.Arguments = reasons.ToNavBundle();

            askForOrderCancellationReasonFragment.Show(activity.SupportFragmentManager, null);

            return askForOrderCancellationReasonFragment.Execute();
          }

          // Without a suitable activity the result is null rather than a Result object.
          return Task.FromResult<AskForOrderCancellationReasonViewModel.Result>(null);
        });

    public Task<AgreeState> ShowOrderCannotBeCanceled() =>
      MainThread.InvokeOnMainThreadAsync(
        () =>
        {
          if (Platform.CurrentActivity is AppCompatActivity activity)
          {
            var orderCannotBeCanceledFragment = _fragmentFactory.Instantiate<OrderCannotBeCanceledFragment>();

            orderCannotBeCanceledFragment.Show(activity.SupportFragmentManager, null);

            return orderCannotBeCanceledFragment.Execute();
          }

          // Without a suitable activity this dialog also reports NoButtonClicked.
          return Task.FromResult(AgreeState.NoButtonClicked);
        });
  }
}
