/*
 * Asks the user whether to spend collected stamps on a discount. The caller passes a Parameter and
 * awaits its TaskCompletionSource for Yes, No or None. Every exit resolves that source: both
 * buttons, close, a second resume and dispose. Because TrySetResult is used, the first outcome
 * wins and later ones are ignored. The products are copied into an observable collection when the
 * screen is constructed.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.Cart.StampsWithdraw;
using Lanmerio.Common.Helpers;

namespace Lanmerio.Common.Ecom.Cart;

public static partial class StampsWithdrawViewModel
{
    public class StampsWithdrawProductsViewModel : ScreenViewModel<StampsWithdrawProductsViewModel.Parameter>
    {
        private Parameter _parameter;
        public ObservableRangeCollection<StampsWithdrawProductItemViewModel> Products { get; } = new();
        public UICommand CloseCommand { get; } = new();

        public StampsWithdrawProductsViewModel(BrokerToken brokerToken) : base(brokerToken)
        {
            Products.ReplaceRange(Argument.Products);
            _parameter = Argument;
        }

        public string ScreenTitle => "Поздравляем! У Вас достаточно марок для получения скидки";
        /// <summary>
        /// The count is followed by the noun form GrammarHelper picks for that number.
        /// </summary>
        private string StampCountDecliined => $"{_parameter.StampsCount} {GrammarHelper.DeclineNoun(_parameter.StampsCount, "марку", "марки", "марок")}";
        /// <summary>
        /// The count part is passed as the linked portion of the label, with an empty action.
        /// </summary>
        public LinkedText CollectedStampsLabel => new("Вы накопили " + StampCountDecliined, StampCountDecliined, () => { });
        public string DetailsLabel => "При применении марок невозможно списать баллы или использовать промокод";
        public string ApplyButtonText => "Применить марки";
        public string DontApplyButtonText => "Не применять марки";

        /// <summary>
        /// Closes the screen and then resolves Yes.
        /// </summary>
        public void OnYesTapped()
        {
            CloseCommand.Trigger();
            Argument.TaskCompletionSource.TrySetResult(AgreeState.Yes);
        }

        /// <summary>
        /// The first call only marks the screen as shown. Any later call resolves None, unless a
        /// result already exists, and closes the screen.
        /// </summary>
        public override async Task OnResumed()
        {
            await base.OnResumed();
            if (_alredyDisplayed)
            {
                Argument.TaskCompletionSource.TrySetResult(AgreeState.None);
                CloseCommand.Trigger();
            }

            _alredyDisplayed = true;
        }

        /// <summary>
        /// Mirrors OnYesTapped with No.
        /// </summary>
        public void OnNoTapped()
        {
            CloseCommand.Trigger();
            Argument.TaskCompletionSource.TrySetResult(AgreeState.No);
        }

        public void OnClose()
        {
            Argument.TaskCompletionSource.TrySetResult(AgreeState.None);
            CloseCommand.Trigger();
        }

        /// <summary>
        /// Guarantees the awaiting caller gets an answer: None if no button set one earlier.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Argument.TaskCompletionSource.TrySetResult(AgreeState.None);
        }

        /// <summary>
        /// False until the first OnResumed runs.
        /// </summary>
        private bool _alredyDisplayed;

        /// <summary>
        /// Brokered parameter whose result type is AgreeState. It carries the products and the
        /// stamp count that the screen shows.
        /// </summary>
        public class Parameter : BrokeredParameter<AgreeState>
        {
            public List<StampsWithdrawProductItemViewModel> Products { get; }

            public int StampsCount { get; }
            public string ProductCountString { get; }

            public Parameter(List<StampsWithdrawProductItemViewModel> products, int stamps, string countString)
            {
                Products = products;
                StampsCount = stamps;
                ProductCountString = countString;
            }
        }
    }
}
