/*
 * Turns AppBarLayout offset changes into three states: Expanded at offset zero, Collapsed once the
 * offset reaches the full scroll range, and Idle in between. The delegate is called only when the
 * state changes. The tracked state starts as Idle, so a first offset in the middle range reports
 * nothing.
 */
using Google.Android.Material.AppBar;
using Java.Lang;
using System;
using Object = Java.Lang.Object;

namespace Lanmerio.Android.Common.UiUtils
{
    internal class AppBarStateChangeListener : Object, AppBarLayout.IOnOffsetChangedListener
    {
        public enum State
        {
            Expanded,
            Collapsed,
            Idle
        }

        private readonly Action<AppBarLayout, State> onStateChanged;

        /// <summary>
        /// Adapts a callback that ignores the layout into the two-argument form.
        /// </summary>
        public AppBarStateChangeListener(Action<State> onStateChanged)
            : this((v, s) => onStateChanged(s)) { }

        public AppBarStateChangeListener(Action<AppBarLayout, State> onStateChanged)
        {
            this.onStateChanged = onStateChanged;
        }

        private State currentState = State.Idle;

        public void OnOffsetChanged(AppBarLayout appBarLayout, int verticalOffset)
        {
            // Example: with TotalScrollRange 200, an offset of -200 or beyond gives Collapsed, -50
            // gives Idle and 0 gives Expanded; repeated offsets in the same range fire nothing.
            if (verticalOffset == 0)
            {
                if (currentState != State.Expanded)
                {
                    OnStateChanged(appBarLayout, State.Expanded);
                }
                currentState = State.Expanded;
            }
            else if (System.Math.Abs(verticalOffset) >= appBarLayout.TotalScrollRange)
            {
                if (currentState != State.Collapsed)
                {
                    OnStateChanged(appBarLayout, State.Collapsed);
                }
                currentState = State.Collapsed;
            }
            else
            {
                if (currentState != State.Idle)
                {
                    OnStateChanged(appBarLayout, State.Idle);
                }
                currentState = State.Idle;
            }
        }

        /// <summary>
        /// Virtual so a subclass can react to transitions; the default forwards to the delegate.
        /// </summary>
        protected virtual void OnStateChanged(AppBarLayout appBarLayout, State state)
        {
            onStateChanged(appBarLayout, state);
        }
    }
}
