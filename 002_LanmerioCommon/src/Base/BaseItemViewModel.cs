/*
 * Gives list-item view models property-change notification and a set of subscriptions released
 * when the item is disposed. Set, SetAndRaise and RaiseAndSetIfChanged share one path: compare
 * with the default equality comparer, assign, then raise PropertyChanged with the caller's member
 * name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;

namespace Lanmerio.Common.Base
{
    /// <summary>
    /// Base of the view models of list items.
    /// </summary>
    public abstract class BaseItemViewModel : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Subscriptions released when the item is disposed.
        /// </summary>
        protected ICollection<IDisposable> Disposables => _disposables;

        /// <summary>
        /// Disposing the CompositeDisposable disposes every subscription it holds, and anything
        /// added afterwards is disposed at once. An override should call this base method.
        /// </summary>
        public virtual void Dispose()
        {
            _disposables.Dispose();
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values return false and raise nothing, so setting 5 over 5 is silent. Setting
            // 6 assigns, raises PropertyChanged with the calling property's name and returns true.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected bool SetAndRaise<T>(ref T field, T value, [CallerMemberName] string propertyName = null) => Set(ref field, value, propertyName);

        protected bool RaiseAndSetIfChanged<T>(ref T field, T value, [CallerMemberName] string propertyName = null) => Set(ref field, value, propertyName);
    }
}
