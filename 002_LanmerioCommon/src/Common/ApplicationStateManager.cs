using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanmerio.Common.Common
{
	/// <summary>
	/// Start tells every observer that the app has started; from then on each change between
	/// foreground and background is passed on once. Transitions before Start are only recorded.
	/// </summary>
	public class ApplicationStateManager : IApplicationStateManager
	{
		private readonly Lazy<IEnumerable<IApplicationStateObserver>> _observers;
		private bool _started;

		private ApplicationState _state = ApplicationState.Foreground;

		public ApplicationStateManager(Lazy<IEnumerable<IApplicationStateObserver>> observers)
		{
			_observers = observers;
		}

		public void Start()
		{
			if (_started)
				return;

			_started = true;
			foreach (var observer in _observers.Value.ToList())
				observer.Start();
		}

		public void OnResumed()
		{
			if (!ChangeState(ApplicationState.Foreground))
				return;

			foreach (var observer in _observers.Value.ToList())
				observer.OnResumed();
		}

		public void OnPaused()
		{
			if (!ChangeState(ApplicationState.Background))
				return;

			foreach (var observer in _observers.Value.ToList())
				observer.OnPaused();
		}

		/// <summary>
		/// True when the observers are to be told: the manager is started and the state really
		/// changed.
		/// </summary>
		private bool ChangeState(ApplicationState state)
		{
			var changed = _state != state;
			_state = state;
			return _started && changed;
		}
	}
}
