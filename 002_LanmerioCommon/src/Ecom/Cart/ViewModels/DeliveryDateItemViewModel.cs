/*
 * Holds the bindable state of one selectable delivery day and its time slots, raising
 * PropertyChanged only when a property's value really changes so a bound view refreshes without
 * redundant updates. Every setter goes through one shared helper that compares, stores and then
 * notifies.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Lanmerio.Common.Ecom.Cart.ViewModels
{
    public class DeliveryDateItemViewModel : INotifyPropertyChanged
    {
        private string date;
        private bool isSelected;
        private bool isToday;
        private bool isTomorrow;
        private string dayOfWeek;
        private string dayOfMonth;
        /// <summary>
        /// Because arrays compare by reference, assigning a new array raises a change, but editing
        /// elements of the current array or toggling a slot's IsSelected raises nothing here.
        /// </summary>
        private DeliveryTimeItemViewModel[] times;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Date { get => date; set => SetAndRaisePropertyIfChanged(ref date, value); }

        public bool IsSelected { get => isSelected; set => SetAndRaisePropertyIfChanged(ref isSelected, value); }

        public bool IsToday { get => isToday; set => SetAndRaisePropertyIfChanged(ref isToday, value); }

        public bool IsTomorrow { get => isTomorrow; set => SetAndRaisePropertyIfChanged(ref isTomorrow, value); }

        public string DayOfWeek { get => dayOfWeek; set => SetAndRaisePropertyIfChanged(ref dayOfWeek, value); }

        public string DayOfMonth { get => dayOfMonth; set => SetAndRaisePropertyIfChanged(ref dayOfMonth, value); }

        public DeliveryTimeItemViewModel[] Times { get => times; set => SetAndRaisePropertyIfChanged(ref times, value); }

        public DeliveryDateItemViewModel()
        {
        }

        // Constructor avec paramètres pour faciliter la création
        public DeliveryDateItemViewModel(string date, string dayOfWeek, string dayOfMonth, DeliveryTimeItemViewModel[] times)
        {
            // Assigning through the properties runs the notifying setters, but no handler can be
            // attached yet; IsSelected, IsToday and IsTomorrow stay false.
            Date = date;
            DayOfWeek = dayOfWeek;
            DayOfMonth = dayOfMonth;
            Times = times;
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// CallerMemberName fills in the calling setter's property name, such as "Date", so each
        /// setter reports its own property without passing it.
        /// </summary>
        private void SetAndRaisePropertyIfChanged<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }
            // The field is stored before notifying so handlers that read the property see the new
            // value.
            field = value;
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }

}
