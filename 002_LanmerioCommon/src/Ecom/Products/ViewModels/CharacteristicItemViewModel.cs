/*
 * Wraps a product characteristic so its id, title and value can be bound as read-only properties,
 * each read straight from the wrapped object on every access.
 */
namespace Lanmerio.Common.Ecom.Products.ViewModels
{
    public class CharacteristicItemViewModel:  System.ComponentModel.INotifyPropertyChanged
    {
        private readonly Lanmerio.Common.Ecom.ProducModels.Characteristic _characteristic;

        public CharacteristicItemViewModel(Lanmerio.Common.Ecom.ProducModels.Characteristic characteristic)
        {
            // A null characteristic is accepted here and only fails later, with a
            // NullReferenceException, when a property is read.
            _characteristic = characteristic;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public int Id => _characteristic.Id;
        public string Title => _characteristic.Title;
        public string Value => _characteristic.Value;
    }
}
