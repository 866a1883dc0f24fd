using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Lanmerio.Common.Base
{
    /// <summary>
    /// Abstract class that implements PropertyChanged event for all viewmodels
    /// </summary>
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged
    {
        /// <summary>
        /// The PropertyChangedEventHandler will be fired for any children
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Does nothing when no handler is attached; pass nameof(Property) so renames keep the name
        /// in step.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
