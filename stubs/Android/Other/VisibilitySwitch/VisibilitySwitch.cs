// Small working replacement for the VisibilitySwitch library (not served here): it maps each state to its
// views (filled with Add, chained or in a collection initializer, any number of views per entry); switching the state
// shows that state's views and hides (Gone) the views of every other state. Views are set as they are
// added, for the initial state.
using System.Collections;
using System.Collections.Generic;
using Android.Views;

namespace VisibilitySwitch
{
    public class VisibilitySwitch<T> : IEnumerable<KeyValuePair<T, View>>
    {
        private readonly List<KeyValuePair<T, View>> _views = new List<KeyValuePair<T, View>>();
        private T _state;

        public VisibilitySwitch(T initialState)
        {
            _state = initialState;
        }

        public T State
        {
            get => _state;
            set => SwitchState(value);
        }

        /// <summary>Maps the state to its views (none: in that state every mapped view is hidden).</summary>
        public VisibilitySwitch<T> Add(T state, params View[] views)
        {
            foreach (var view in views)
                _views.Add(new KeyValuePair<T, View>(state, view));
            foreach (var view in views)
                Apply(view);
            return this;
        }

        public void SwitchState(T state)
        {
            _state = state;
            foreach (var pair in _views)
                Apply(pair.Value);
        }

        /// <summary>A view is shown when it is mapped to the current state (a view may serve several states).</summary>
        private void Apply(View view)
        {
            if (view == null)
                return;
            var shown = _views.Exists(pair => pair.Value == view && EqualityComparer<T>.Default.Equals(pair.Key, _state));
            view.Visibility = shown ? ViewStates.Visible : ViewStates.Gone;
        }

        public IEnumerator<KeyValuePair<T, View>> GetEnumerator() => _views.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
