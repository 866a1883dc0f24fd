using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Common;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.Navigation;
using DryIoc;

namespace Lanmerio.Common.Base
{
    /// <summary>
    /// Base of the view models of whole screens. The platform view calls Start once, OnResumed and
    /// OnPaused as the screen shows and hides, and Dispose when it is closed.
    /// </summary>
    public abstract class ScreenViewModel : INotifyPropertyChanged, IDisposable, IOnNavigateFrom
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _tabBarVisible = true;
        private CancellationTokenSource _navigationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Subscriptions that live until the screen is closed.
        /// </summary>
        protected CompositeDisposable CloseDisposable { get; } = new CompositeDisposable();

        /// <summary>
        /// Subscriptions that live until the screen is paused; a fresh one is made at each pause.
        /// </summary>
        protected CompositeDisposable PauseDisposable { get; private set; } = new CompositeDisposable();

        /// <summary>
        /// Parts of the screen that follow its lifecycle.
        /// </summary>
        protected List<ElementViewModel> ElementViewModels { get; } = new List<ElementViewModel>();

        /// <summary>
        /// Cancelled when the user leaves the screen (at pause or close).
        /// </summary>
        protected CancellationToken? NavigationToken => _navigationTokenSource.Token;

        protected virtual string ScreenName => null;

        public virtual bool TabBarVisible
        {
            get => _tabBarVisible;
            protected set => Set(ref _tabBarVisible, value);
        }

        public virtual async Task Start()
        {
            DI.ResolverBecauseConstructorInjectionIsNotPossible?.Resolve<IViewModelStateManager>(IfUnresolved.ReturnDefault)?.Started(this);
            await Task.WhenAll(ElementViewModels.Select(x => x.Start()));
        }

        public virtual Task OnResumed()
        {
            TrackScreenAnalytics();
            return Task.WhenAll(ElementViewModels.Select(x => x.OnResumed()));
        }

        public virtual Task OnPaused()
        {
            PauseDisposable.Dispose();
            PauseDisposable = new CompositeDisposable();
            RenewNavigationToken();
            return Task.WhenAll(ElementViewModels.Select(x => x.OnPaused()));
        }

        public virtual NavigationPossibilityType OnNavigateFrom()
        {
            return NavigationPossibilityType.Possible;
        }

        public virtual void Dispose()
        {
            PauseDisposable.Dispose();
            CloseDisposable.Dispose();
            _navigationTokenSource.Cancel();
            foreach (var elementViewModel in ElementViewModels)
            {
                elementViewModel.Dispose();
            }
        }

        /// <summary>
        /// Reports the screen to the analytics under its ScreenName, if it has one.
        /// </summary>
        protected void TrackScreenAnalytics()
        {
            if (!string.IsNullOrEmpty(ScreenName))
            {
                AppAnalytics.Firebase.Screen(ScreenName);
            }
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores the value and notifies the property when it changed.
        /// </summary>
        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Stores the value and, when it changed, notifies each of the named properties.
        /// </summary>
        protected bool Set<T>(ref T field, T value, params string[] propertyNames)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            foreach (var propertyName in propertyNames)
            {
                RaisePropertyChanged(propertyName);
            }

            return true;
        }

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null) => Set(ref field, value, propertyName);

        protected bool RaiseAndSetIfChanged<T>(ref T field, T value, [CallerMemberName] string propertyName = null) => Set(ref field, value, propertyName);

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null) => Set(ref field, value, propertyName);

        private void RenewNavigationToken()
        {
            var previous = Interlocked.Exchange(ref _navigationTokenSource, new CancellationTokenSource());
            previous.Cancel();
        }
    }
}
