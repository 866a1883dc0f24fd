/*
 * Represents one transaction type as a filter option. The constructor fixes Type and Name and
 * derives Id from the enum value. IsSelected raises change notifications through Set, and
 * TransactionsViewModel.TypeClick sets it so that at most one option is selected.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Cashback.Transactions.Enums;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.Cashback.Transactions.ViewModels.History
{
    public class TransactionTypeItemViewModel : BaseItemViewModel
    {
        public TransactionTypeItemViewModel(TransactionType type)
        {
            Type = type;
            Name = type.GetDescription();
            // This integer is what TransactionsViewModel passes as the filters argument of
            // GetTransactionsAsync when this item is selected.
            Id = (int)type;
        }

        private int _id;

        public int Id
        {
            get => _id;
            set => Set(ref _id, value);
        }

        public TransactionType Type { get; }

        public string Name { get; }

        private bool _isSelected;

        public bool IsSelected
        {
            get => _isSelected;
            set => Set(ref _isSelected, value);
        }
    }
}
