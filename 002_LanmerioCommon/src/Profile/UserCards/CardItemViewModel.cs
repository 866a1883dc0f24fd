/*
 * Wraps a stored card for display in a card list: the constructor copies the id and scheme and
 * turns the masked number into grouped text, and each property raises a change notification only
 * when its value actually changes. IsRemoving is the only publicly settable property, so the list
 * can mark a card while it is being deleted.
 */
#nullable disable
using Lanmerio.Common.Base;
using Lanmerio.Common.Profile.UserCards;

namespace Lanmerio.Common.Profile.UserCards
{
    public class CardItemViewModel : BaseItemViewModel
    {
        public string DeleteViewTitle = "Карта удалена!";
        private bool _isRemoving;
        private int _id;
        private string _pan;
        private CardSchemeType _scheme;

        /// <summary>
        /// Pan gets "_" expanded to six bullets, then spaces inserted at 12, then 8, then 4;
        /// inserting right to left keeps the earlier indexes unshifted, so "411111_1234" becomes
        /// "4111 11•• •••• 1234". After replacement the text needs at least 12 characters, or
        /// Insert throws.
        /// </summary>
        public CardItemViewModel(CardModel model)
        {
            Id = model.Id;
            Pan = model.Pan
                .Replace("_", "••••••")
                .Insert(12, " ")
                .Insert(8, " ")
                .Insert(4, " ");
            Scheme = model.Scheme;
        }

        public bool IsRemoving
        {
            get => _isRemoving;
            set
            {
                if (_isRemoving == value) return;
                _isRemoving = value;
                RaisePropertyChanged(nameof(IsRemoving));
            }
        }

        public int Id
        {
            get => _id;
            private set
            {
                if (_id == value) return;
                _id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }
        public string Pan
        {
            get => _pan;
            private set
            {
                if (_pan == value) return;
                _pan = value;
                RaisePropertyChanged(nameof(Pan));
            }
        }
        public CardSchemeType Scheme
        {
            get => _scheme;
            private set
            {
                if (_scheme == value) return;
                _scheme = value;
                RaisePropertyChanged(nameof(Scheme));
            }
        }
    }
}
