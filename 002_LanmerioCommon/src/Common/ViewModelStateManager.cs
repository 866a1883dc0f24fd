/*
 * Tells every registered observer that a screen view model has started, in the order the injected
 * sequence yields them; with no observers the call does nothing.
 */
using System.Collections.Generic;
using Lanmerio.Common.Base;

namespace Lanmerio.Common.Common
{
    public class ViewModelStateManager : IViewModelStateManager
    {
        private readonly IEnumerable<IViewModelStateObserver> _observers;

        public ViewModelStateManager(IEnumerable<IViewModelStateObserver> observers)
        {
            _observers = observers;
        }
        
        public void Started(ScreenViewModel vm)
        {
            foreach (var observer in _observers)
            {
                observer.OnViewModelStarted(vm);
            }
        }
    }
}
