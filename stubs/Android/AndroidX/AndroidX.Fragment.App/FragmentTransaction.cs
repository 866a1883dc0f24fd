// Stand-in for the Android host (AndroidX Fragment): FragmentTransaction, the operations a commit hands to
// its fragment manager (add, replace, remove, hide, show, attach, detach), kept so that popping the back
// stack can reverse them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace AndroidX.Fragment.App
{
    /// <summary>
    /// FragmentTransaction declares the chainable operations. BackStackRecord queues each call as
    /// an op and hands itself to its FragmentManager on commit. Execute applies the ops in order,
    /// and Reverse undoes them from last to first. Each op keeps the fragments its replace took out
    /// and the primary fragment it overrode, so that a pop can restore them.
    /// </summary>
    [Register("androidx/fragment/app/FragmentTransaction")]
    public abstract class FragmentTransaction : Java.Lang.Object
    {

        public abstract FragmentTransaction Add(Fragment fragment, string tag);

        public abstract FragmentTransaction Add(int containerViewId, Fragment fragment);

        public abstract FragmentTransaction Add(int containerViewId, Fragment fragment, string tag);

        public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment);

        public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag);

        public abstract FragmentTransaction Remove(Fragment fragment);

        public abstract FragmentTransaction Hide(Fragment fragment);

        public abstract FragmentTransaction Show(Fragment fragment);

        public abstract FragmentTransaction Detach(Fragment fragment);

        public abstract FragmentTransaction Attach(Fragment fragment);

        public abstract FragmentTransaction AddToBackStack(string name);

        public abstract FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit);

        public abstract FragmentTransaction SetReorderingAllowed(bool reorderingAllowed);

        public abstract FragmentTransaction RunOnCommit(Java.Lang.IRunnable runnable);

        public abstract FragmentTransaction RunOnCommit(Action action);

        public abstract int Commit();

        public abstract int CommitAllowingStateLoss();

        public abstract void CommitNow();

        public abstract void CommitNowAllowingStateLoss();
    }

    /// <summary>The fragment manager's record of a transaction (also its back stack entry).</summary>
    internal sealed class BackStackRecord : FragmentTransaction, FragmentManager.IBackStackEntry
    {
        private enum Command
        {
            Add,
            Replace,
            Remove,
            Hide,
            Show,
            Detach,
            Attach,
            /// <summary>
            /// No method here queues SetPrimaryNav, whereas AndroidX offers
            /// SetPrimaryNavigationFragment, so the SetPrimaryNav cases in Execute and Reverse are
            /// only reached if such an op is added.
            /// </summary>
            SetPrimaryNav,
        }

        private sealed class Op
        {
            public Command Command;
            public Fragment Fragment;
            public int ContainerId;
            public string Tag;
            public List<Fragment> Replaced = new List<Fragment>();
            public Fragment PreviousPrimary;
        }

        private readonly FragmentManager _manager;
        private readonly List<Op> _ops = new List<Op>();
        private readonly List<Action> _onCommit = new List<Action>();
        private bool _committed;

        public BackStackRecord(FragmentManager manager) => _manager = manager;

        public int Id { get; set; } = -1;

        public string Name { get; private set; }

        public bool AddToBackStackRequested { get; private set; }

        private FragmentTransaction Do(Command command, Fragment fragment, int containerId = 0, string tag = null)
        {
            if (fragment == null)
                throw new Java.Lang.IllegalArgumentException("Cannot " + command + " a null fragment");
            if ((command == Command.Add || command == Command.Replace) && containerId != 0 && fragment.ContainerId != 0 && fragment.ContainerId != containerId && fragment.Manager != null)
                throw new Java.Lang.IllegalStateException($"Can't change container ID of fragment {fragment}: was {fragment.ContainerId} now {containerId}");
            if ((command == Command.Add || command == Command.Replace) && tag != null && fragment.Tag != null && fragment.Tag != tag && fragment.Manager != null)
                throw new Java.Lang.IllegalStateException($"Can't change tag of fragment {fragment}: was {fragment.Tag} now {tag}");
            _ops.Add(new Op { Command = command, Fragment = fragment, ContainerId = containerId, Tag = tag });
            return this;
        }

        public override FragmentTransaction Add(Fragment fragment, string tag) => Do(Command.Add, fragment, 0, tag);

        public override FragmentTransaction Add(int containerViewId, Fragment fragment) => Do(Command.Add, fragment, containerViewId);

        public override FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Do(Command.Add, fragment, containerViewId, tag);

        public override FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

        public override FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            if (containerViewId == 0)
                throw new Java.Lang.IllegalArgumentException("Must use non-zero containerViewId");
            return Do(Command.Replace, fragment, containerViewId, tag);
        }

        public override FragmentTransaction Remove(Fragment fragment) => Do(Command.Remove, fragment);

        public override FragmentTransaction Hide(Fragment fragment) => Do(Command.Hide, fragment);

        public override FragmentTransaction Show(Fragment fragment) => Do(Command.Show, fragment);

        public override FragmentTransaction Detach(Fragment fragment) => Do(Command.Detach, fragment);

        public override FragmentTransaction Attach(Fragment fragment) => Do(Command.Attach, fragment);

        public override FragmentTransaction AddToBackStack(string name)
        {
            AddToBackStackRequested = true;
            Name = name;
            return this;
        }

        /// <summary>
        /// This stub drops the animation ids, while AndroidX stores them and uses them for the
        /// transaction's fragment changes.
        /// </summary>
        public override FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;

        /// <summary>
        /// This stub ignores the flag, while AndroidX records it and lets the manager reorder and
        /// optimize the operations.
        /// </summary>
        public override FragmentTransaction SetReorderingAllowed(bool reorderingAllowed) => this;

        public override FragmentTransaction RunOnCommit(Java.Lang.IRunnable runnable) => RunOnCommit(runnable.Run);

        /// <summary>
        /// AndroidX throws IllegalStateException when RunOnCommit meets a transaction added to the
        /// back stack, in either order. This stub accepts both.
        /// </summary>
        public override FragmentTransaction RunOnCommit(Action action)
        {
            _onCommit.Add(action);
            return this;
        }

        /// <summary>
        /// Commit and CommitAllowingStateLoss act the same here. AndroidX's Commit throws
        /// IllegalStateException once the host's state has been saved, and this stub never checks
        /// that.
        /// </summary>
        public override int Commit() => CommitInternal(false);

        public override int CommitAllowingStateLoss() => CommitInternal(false);

        /// <summary>
        /// AndroidX's CommitNow throws IllegalStateException for a transaction that requested
        /// AddToBackStack. This stub enqueues it like any other.
        /// </summary>
        public override void CommitNow() => CommitInternal(true);

        public override void CommitNowAllowingStateLoss() => CommitInternal(true);

        private int CommitInternal(bool now)
        {
            if (_committed)
                throw new Java.Lang.IllegalStateException("commit already called");
            _committed = true;
            return _manager.Enqueue(this, now);
        }

        /// <summary>Whether a fragment this entry took out is kept for when it is popped.</summary>
        public bool Holds(Fragment fragment) =>
            _ops.Any(op => (op.Command == Command.Remove || op.Command == Command.Detach) && op.Fragment == fragment || op.Replaced.Contains(fragment));

        public void Execute()
        {
            foreach (var op in _ops)
            {
                var f = op.Fragment;
                switch (op.Command)
                {
                    case Command.Add:
                        Place(f, op);
                        _manager.AddFragment(f);
                        break;
                    case Command.Replace:
                        op.Replaced.Clear();
                        foreach (var old in _manager.AddedIn(op.ContainerId))
                        {
                            if (old == f)
                                continue;
                            op.Replaced.Add(old);
                            _manager.RemoveFragment(old);
                        }
                        Place(f, op);
                        if (!f.Added)
                            _manager.AddFragment(f);
                        break;
                    case Command.Remove:
                        _manager.RemoveFragment(f);
                        break;
                    case Command.Hide:
                        _manager.HideFragment(f);
                        break;
                    case Command.Show:
                        _manager.ShowFragment(f);
                        break;
                    case Command.Detach:
                        _manager.DetachFragment(f);
                        break;
                    case Command.Attach:
                        _manager.AttachFragment(f);
                        break;
                    case Command.SetPrimaryNav:
                        op.PreviousPrimary = _manager.PrimaryNavigationFragment;
                        _manager.PrimaryNavigationFragment = f;
                        break;
                }
            }
            foreach (var action in _onCommit)
                action();
        }

        public void Reverse()
        {
            for (var i = _ops.Count - 1; i >= 0; i--)
            {
                var op = _ops[i];
                var f = op.Fragment;
                switch (op.Command)
                {
                    case Command.Add:
                        _manager.RemoveFragment(f);
                        break;
                    case Command.Replace:
                        _manager.RemoveFragment(f);
                        foreach (var old in op.Replaced)
                            _manager.AddFragment(old);
                        break;
                    case Command.Remove:
                        _manager.AddFragment(f);
                        break;
                    case Command.Hide:
                        _manager.ShowFragment(f);
                        break;
                    case Command.Show:
                        _manager.HideFragment(f);
                        break;
                    case Command.Detach:
                        _manager.AttachFragment(f);
                        break;
                    case Command.Attach:
                        _manager.DetachFragment(f);
                        break;
                    case Command.SetPrimaryNav:
                        _manager.PrimaryNavigationFragment = op.PreviousPrimary;
                        break;
                }
            }
        }

        private static void Place(Fragment f, Op op)
        {
            if (op.ContainerId != 0)
                f.ContainerId = op.ContainerId;
            if (op.Tag != null)
                f.Tag = op.Tag;
        }
    }
}
