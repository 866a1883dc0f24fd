/*
 * Represents one selectable filter option with a title, count and code, and tells listeners when
 * its selection changes. Only Selected can change after construction.
 */
using System.ComponentModel;

namespace Lanmerio.Common.Ecom.Products.ViewModels
{
    public class ProductsFilterItemViewModel : INotifyPropertyChanged
    {
        public string Title { get; }
        private bool _selected;
        public bool Selected
        {
            get => _selected;
            set
            {
                // Equal values return early, so setting the same state again raises no event.
                if (_selected == value)
                    return;
                _selected = value;
                RaisePropertyChanged(nameof(this.Selected));
            }
        }
        public int Count { get; }
        public string Code { get; }

        public event PropertyChangedEventHandler? PropertyChanged;

        public ProductsFilterItemViewModel(string title, bool selected, int count, string code)
        {
            Title = title;
            // This goes through the setter, but no handler can be subscribed yet, so no listener
            // receives an event.
            Selected = selected;
            Count = count;
            Code = code;
        }

        protected void RaisePropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }
}
