/*
 * List-item view model for one store. The constructor copies display values from a Store once, and
 * only Selected can change afterwards, raising a property-changed notification.
 */
using Lanmerio.Common.Ecom.Address.Models; 
using Lanmerio.Common.Base;

namespace Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels.Abstract
{
    public class StoreItemViewModel : BaseItemViewModel
    {
        /// <summary>
        /// The store must be non-null, since its members are read directly here.
        /// </summary>
        public StoreItemViewModel(Store store, bool selected)
        {
            Store = store;
            Name = store.Name;
            Address = store.Address;
            CarPickupAvailable = store.HasCarPickup;
            Selected = selected;
            DistanceFromUserLocation = store.DistanceFromUserLocation;
        }

        public bool Selected {
            get => _selected;
            set
            {
                if (_selected == value) return;
                _selected = value;
                RaisePropertyChanged(nameof(Selected));
            }
        }

        public Store Store { get; }
        public string Name { get; }
        public string Address { get; }

        /// <summary>
        /// Fixed label text that does not depend on CarPickupAvailable.
        /// </summary>
        public string CarPickupText
        {
            get { return "Доступен Авто"; }
        }

        public bool CarPickupAvailable { get; }
        public string DistanceFromUserLocation { get; }

        private bool _selected;
    }
}
