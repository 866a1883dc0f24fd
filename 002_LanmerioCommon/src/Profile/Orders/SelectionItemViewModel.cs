using Lanmerio.Common.Base;

namespace Lanmerio.Common.Profile.Orders
{
    /// <summary>
    /// Row of a single-choice list that wraps one item; changes to Selected notify the view.
    /// </summary>
    public class SelectionItemViewModel<T> : BaseItemViewModel
    {
        private bool _selected;

        public SelectionItemViewModel(T item, bool selected)
        {
            Item = item;
            _selected = selected;
        }

        public T Item { get; }

        public bool Selected
        {
            get => _selected;
            set
            {
                if (_selected == value)
                {
                    return;
                }

                _selected = value;
                RaisePropertyChanged(nameof(Selected));
            }
        }
    }
}
