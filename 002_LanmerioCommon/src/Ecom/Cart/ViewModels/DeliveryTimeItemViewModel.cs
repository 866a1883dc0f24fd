/*
 * Represents one bookable delivery slot, identified by SlotId and shown as a TimeRange, whose
 * selection a view can bind to. Its setters notify only on real changes, using the same compare,
 * store and notify helper as the day view model.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Lanmerio.Common.Ecom.Cart.ViewModels
{
    public class DeliveryTimeItemViewModel : INotifyPropertyChanged
    {
        private bool isSelected;
        private string slotId;
        private string timeRange;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsSelected { get => isSelected; set => SetAndRaisePropertyIfChanged(ref isSelected, value); }

        public string SlotId { get => slotId; set => SetAndRaisePropertyIfChanged(ref slotId, value); }

        public string TimeRange { get => timeRange; set => SetAndRaisePropertyIfChanged(ref timeRange, value); }

        public DeliveryTimeItemViewModel()
        {
        }

        // Constructor avec paramètres
        public DeliveryTimeItemViewModel(string slotId, string timeRange)
        {
            SlotId = slotId;
            TimeRange = timeRange;
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }

        private void SetAndRaisePropertyIfChanged<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Strings compare by value, so assigning the same SlotId text again raises no event,
            // and replacing null with null also counts as unchanged.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }
            field = value;
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }
}
