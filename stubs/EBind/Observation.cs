// Stand-in for the EBind package (not served by the registry): watches the properties an expression
// reads. For every member access `owner.Member` in the expression (outside nested lambdas) it subscribes
// to the owner's PropertyChanged for that member, or, for an owner without INotifyPropertyChanged, to its
// event named by a trigger rule for its type and that member, or else its event named MemberChanged /
// MemberChange when it has one. Subscribe again after a change to follow
// objects replaced along a path.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace EBind;

internal sealed class Observation : IDisposable
{
    private static readonly List<(Type Type, string Member, string Event)> TriggerRules = new List<(Type, string, string)>();

    private readonly List<MemberExpression> _members = new List<MemberExpression>();
    private readonly Action _onChanged;
    private readonly object _sync = new object();
    private List<IDisposable> _subscriptions = new List<IDisposable>();
    private bool _disposed;

    public Observation(Expression expression, Action onChanged, bool onlyOuterMember = false)
    {
        _onChanged = onChanged;
        if (onlyOuterMember)
        {
            if (expression is MemberExpression member && member.Expression != null)
                _members.Add(member);
        }
        else
        {
            new MemberCollector(_members).Visit(expression);
        }
    }

    public static void AddTriggerRule(Type type, string memberName, string eventName)
    {
        lock (TriggerRules)
            TriggerRules.Add((type, memberName, eventName));
    }

    public void Subscribe()
    {
        var subscriptions = new List<IDisposable>();
        var seen = new List<(object Owner, string Name)>();
        foreach (var member in _members)
        {
            object owner;
            try
            {
                owner = ExpressionTools.Evaluate(member.Expression);
            }
            catch (Exception)
            {
                // A null along the path: nothing to watch there until an outer member changes.
                continue;
            }
            if (owner == null || seen.Exists(s => ReferenceEquals(s.Owner, owner) && s.Name == member.Member.Name))
                continue;
            seen.Add((owner, member.Member.Name));
            var subscription = Watch(owner, member.Member.Name);
            if (subscription != null)
                subscriptions.Add(subscription);
        }

        List<IDisposable> old;
        lock (_sync)
        {
            if (_disposed)
            {
                old = subscriptions;
            }
            else
            {
                old = _subscriptions;
                _subscriptions = subscriptions;
            }
        }
        foreach (var subscription in old)
            subscription.Dispose();
    }

    private IDisposable Watch(object owner, string name)
    {
        if (owner is INotifyPropertyChanged notifier)
        {
            PropertyChangedEventHandler handler = (_, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                    Changed();
            };
            notifier.PropertyChanged += handler;
            return new Unsubscriber(() => notifier.PropertyChanged -= handler);
        }
        string ruleEvent;
        lock (TriggerRules)
            ruleEvent = TriggerRules.Find(r => r.Member == name && r.Type.IsInstanceOfType(owner)).Event;
        if (ruleEvent != null)
            return ExpressionTools.SubscribeEvent(owner, ruleEvent, Changed);
        return ExpressionTools.SubscribeEvent(owner, name + "Changed", Changed)
            ?? ExpressionTools.SubscribeEvent(owner, name + "Change", Changed);
    }

    private void Changed()
    {
        lock (_sync)
        {
            if (_disposed)
                return;
        }
        _onChanged();
    }

    public void Dispose()
    {
        List<IDisposable> old;
        lock (_sync)
        {
            _disposed = true;
            old = _subscriptions;
            _subscriptions = new List<IDisposable>();
        }
        foreach (var subscription in old)
            subscription.Dispose();
    }

    private sealed class MemberCollector : ExpressionVisitor
    {
        private readonly List<MemberExpression> _members;

        public MemberCollector(List<MemberExpression> members) => _members = members;

        protected override Expression VisitMember(MemberExpression node)
        {
            if (node.Expression != null)
                _members.Add(node);
            return base.VisitMember(node);
        }

        // What a nested lambda reads depends on its parameters: it can't be evaluated from outside.
        protected override Expression VisitLambda<T>(Expression<T> node) => node;
    }
}

internal sealed class Unsubscriber : IDisposable
{
    private Action _unsubscribe;

    public Unsubscriber(Action unsubscribe) => _unsubscribe = unsubscribe;

    public void Dispose()
    {
        var unsubscribe = System.Threading.Interlocked.Exchange(ref _unsubscribe, null);
        unsubscribe?.Invoke();
    }
}
