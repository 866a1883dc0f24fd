/*
 * Turns one TransactionModel into display values for a history list row, all computed once in the
 * constructor. The properties are get-only, so a row never updates; a reload replaces rows with
 * new instances. TransactionId is kept so that selecting the row can open its details screen.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Cashback.Transactions.Enums.Extensions;
using Lanmerio.Common.Cashback.Transactions.Models;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.Cashback.Transactions.ViewModels.History
{
    public class TransactionItemViewModel : BaseItemViewModel
    {
        public string Name { get; }

        public string Date { get; }

        public string Amount { get; }

        public long TransactionId { get; }

        public bool IsPositiveTransaction { get; }

        public TransactionItemViewModel(TransactionModel model)
        {
            Name = model.TransactionType.GetDescription();
            Date = model.TransactionDate.ToLongDateWithFullMonth();
            Amount = model.TransactionType.GetAmountString(model.PaymentAmount);
            TransactionId = model.TransactionId;
            IsPositiveTransaction = model.TransactionType.IsPositiveTransaction();
        }
    }
}
