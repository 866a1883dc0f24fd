/*
 * Serves as a base for view-model elements that report property changes and gather subscriptions
 * for release in one step. A parent screen view model is set only at construction and stays null
 * under the parameterless constructor. Start, OnResumed and OnPaused are overridable hooks that
 * finish at once by default.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Reactive.Disposables;
using System.Threading.Tasks;

namespace Lanmerio.Common.Base
{
    public abstract class ElementViewModel: INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private ScreenViewModel parentViewModel;
        public ScreenViewModel ParentViewModel
        {
            get => parentViewModel;
            private set
            {
                // Skips the notification when the same parent is assigned again.
                if (Equals(parentViewModel, value))
                    return;
                parentViewModel = value;
                RaisePropertyChanged(nameof(ParentViewModel));
            }
        }

        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        protected ElementViewModel(ScreenViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
        }

        protected ElementViewModel()
        {
        }

        /// <summary>
        /// Derived classes add subscriptions here, and Dispose releases them together.
        /// </summary>
        protected ICollection<IDisposable> Disposables => _disposables;

        public virtual Task Start() => Task.CompletedTask;

        public virtual Task OnResumed() => Task.CompletedTask;

        public virtual Task OnPaused() => Task.CompletedTask;
        protected void RaisePropertyChanged([CallerMemberName] string property = null)
        {
            // When nothing is subscribed, no event is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
