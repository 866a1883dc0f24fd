// Stand-in for the Android host (AndroidX Transition: androidx.transition): transitions and their manager.
// There is no screen to animate: a transition keeps its targets, and beginning one applies the next
// layout change at once, as a transition that has already run to its end.
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Transitions
{
    [Register("androidx/transition/Transition")]
    public abstract class Transition : Java.Lang.Object
    {
        private readonly List<View> _targets = new List<View>();

        public IList<View> Targets => _targets;

        public virtual Transition AddTarget(View target)
        {
            _targets.Add(target);
            return this;
        }
    }

    [Register("androidx/transition/TransitionSet")]
    public class TransitionSet : Transition
    {
        private readonly List<Transition> _transitions = new List<Transition>();

        public int TransitionCount => _transitions.Count;

        public TransitionSet AddTransition(Transition transition)
        {
            _transitions.Add(transition);
            return this;
        }
    }

    /// <summary>A transition inflated from res/transition (fade, slide ...), named by its resource.</summary>
    internal sealed class InflatedTransition : Transition
    {
        internal InflatedTransition(int resource) => Resource = resource;

        internal int Resource { get; }
    }

    [Register("androidx/transition/TransitionInflater")]
    public sealed class TransitionInflater : Java.Lang.Object
    {
        private TransitionInflater()
        {
        }

        public static TransitionInflater From(Context context) => new TransitionInflater();

        public Transition InflateTransition(int resource) => new InflatedTransition(resource);
    }

    [Register("androidx/transition/TransitionManager")]
    public sealed class TransitionManager : Java.Lang.Object
    {
        public static void BeginDelayedTransition(ViewGroup sceneRoot, Transition transition)
        {
        }

        public static void EndTransitions(ViewGroup sceneRoot)
        {
        }
    }
}
