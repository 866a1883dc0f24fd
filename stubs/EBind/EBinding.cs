// Stand-in for the EBind package (not served by the registry): the binding engine EBinding.
// Items added (by collection initializer or Add):
//   () => target.X == source.Y   a binding: target.X gets the value of the right side at start and
//                                whenever a property read on the right side notifies a change
//                                (INotifyPropertyChanged, or an event named XChanged / XChange on the
//                                owner); two-way bindings also write a changed target back to an
//                                assignable right side;
//   () => target.X, () => source.Y  the same binding written as two expressions (target, source);
//   () => Action(source.Y)       an action: run at start and again whenever a property it reads changes;
//   { obj, "Event", handler }    an event binding: handler subscribed to obj's event of that name;
//   EqualityFlag / ActionFlag    the flags for the bindings / actions added after it.
// Assignments run through AssignmentDispatchDelegate and actions through ActionDispatchDelegate (the app
// sets both to its main-thread dispatcher). AddTriggerRule names the event that tells a change of a
// property on a type without INotifyPropertyChanged. Dispose unsubscribes everything.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace EBind;

public enum BindingMode
{
    /// <summary>The first assignment or run of each item happens at once, inside Add.</summary>
    Default,

    /// <summary>The first assignment or run of each item goes through the dispatch delegates like later
    /// ones, instead of running inside Add.</summary>
    Delayed,
}

public sealed class EBinding : IEnumerable<object>, IDisposable
{
    private readonly List<IDisposable> _items = new List<IDisposable>();
    private readonly BindingMode _mode;
    private EqualityFlag _equalityFlag = EqualityFlag.Default;
    private ActionFlag _actionFlag = ActionFlag.Default;
    private bool _disposed;

    public EBinding()
        : this(BindingMode.Default)
    {
    }

    public EBinding(BindingMode mode)
    {
        _mode = mode;
    }

    /// <summary>Runs each assignment of a binding; by default inline.</summary>
    public static AssignmentHandler AssignmentDispatchDelegate { get; set; } = assignment => assignment();

    /// <summary>Runs each triggered action; by default inline.</summary>
    public static ActionHandler ActionDispatchDelegate { get; set; } = action => action();

    internal bool IsDisposed => _disposed;

    internal bool IsDelayed => _mode == BindingMode.Delayed;

    public EBinding Add(Expression<Func<bool>> binding) => AddLambda(binding);

    public EBinding Add<T>(Expression<Func<T>> binding) => AddLambda(binding);

    public EBinding Add<T>(Expression<Func<T>> target, Expression<Func<T>> source)
    {
        if (!(ExpressionTools.StripConvert(target.Body) is MemberExpression member) || !ExpressionTools.IsWritable(member))
            throw new ArgumentException($"{target.Body} is not an assignable member.", nameof(target));
        return AddItem(new EqualityItem(this, member, ExpressionTools.StripConvert(source.Body), _equalityFlag));
    }

    public EBinding Add(Expression<Action> action) => AddItem(new ActionItem(this, action, _actionFlag));

    /// <summary>On objects of type T, a change of the member is told by the named event.</summary>
    public static void AddTriggerRule<T>(string memberName, string eventName) =>
        Observation.AddTriggerRule(typeof(T), memberName, eventName);

    public EBinding Add(EqualityFlag flag)
    {
        _equalityFlag = flag;
        return this;
    }

    public EBinding Add(ActionFlag flag)
    {
        _actionFlag = flag;
        return this;
    }

    public EBinding Add(object target, string eventName, Action handler) =>
        AddItem(new EventItem(target, eventName, handler));

    /// <summary>An event binding whose handler returns a value, which is dropped; a returned Task is
    /// awaited, so that its failure surfaces as an event handler's would.</summary>
    public EBinding Add<TResult>(object target, string eventName, Func<TResult> handler) =>
        AddItem(new EventItem(target, eventName, () => Observe(handler())));

    private static async void Observe(object result)
    {
        if (result is Task task)
            await task;
    }

    // "left == right" with an assignable left side is a binding; anything else runs as an action.
    private EBinding AddLambda(LambdaExpression lambda)
    {
        var body = ExpressionTools.StripConvert(lambda.Body);
        if (body is BinaryExpression { NodeType: ExpressionType.Equal } equal
            && ExpressionTools.StripConvert(equal.Left) is MemberExpression left
            && ExpressionTools.IsWritable(left))
            return AddItem(new EqualityItem(this, left, ExpressionTools.StripConvert(equal.Right), _equalityFlag));
        return AddItem(new ActionItem(this, Expression.Lambda<Action>(lambda.Body), _actionFlag));
    }

    private EBinding AddItem(IDisposable item)
    {
        if (_disposed)
        {
            item.Dispose();
            return this;
        }
        _items.Add(item);
        (item as IStartable)?.Start();
        return this;
    }

    public void Dispose()
    {
        if (_disposed)
            return;
        _disposed = true;
        foreach (var item in _items)
            item.Dispose();
        _items.Clear();
    }

    public IEnumerator<object> GetEnumerator() => _items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    private interface IStartable
    {
        void Start();
    }

    /// <summary>Subscribes a handler to an event found by name; Dispose removes it.</summary>
    private sealed class EventItem : IDisposable
    {
        private readonly IDisposable _subscription;

        public EventItem(object target, string eventName, Action handler)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target), $"No object to subscribe to {eventName}.");
            _subscription = ExpressionTools.SubscribeEvent(target, eventName, handler)
                ?? throw new ArgumentException($"{target.GetType()} has no event {eventName}.", nameof(eventName));
        }

        public void Dispose() => _subscription.Dispose();
    }

    /// <summary>Runs an expression again whenever a property it reads changes.</summary>
    private sealed class ActionItem : IDisposable, IStartable
    {
        private readonly EBinding _owner;
        private readonly Action _action;
        private readonly ActionFlag _flag;
        private readonly Observation _observation;

        public ActionItem(EBinding owner, Expression<Action> action, ActionFlag flag)
        {
            _owner = owner;
            _action = action.Compile();
            _flag = flag;
            _observation = new Observation(action.Body, OnChanged);
        }

        public void Start()
        {
            if ((_flag & ActionFlag.OneTime) == 0)
                _observation.Subscribe();
            if ((_flag & ActionFlag.NoInitialTrigger) != 0)
                return;
            if (_owner.IsDelayed)
                ActionDispatchDelegate(Run);
            else
                Run();
        }

        private void OnChanged() => ActionDispatchDelegate(Run);

        private void Run()
        {
            if (_owner.IsDisposed)
                return;
            _action();
            // A run may have replaced an object along an observed path: follow the new one.
            if ((_flag & ActionFlag.OneTime) == 0)
                _observation.Subscribe();
        }

        public void Dispose() => _observation.Dispose();
    }

    /// <summary>target.Member == source expression.</summary>
    private sealed class EqualityItem : IDisposable, IStartable
    {
        private readonly EBinding _owner;
        private readonly MemberExpression _target;
        private readonly Expression _source;
        private readonly EqualityFlag _flag;
        private readonly Func<object> _readSource;
        private readonly MemberExpression _writableSource;
        private readonly Observation _sourceObservation;
        private readonly Observation _targetObservation;
        private bool _assigning;

        public EqualityItem(EBinding owner, MemberExpression target, Expression source, EqualityFlag flag)
        {
            _owner = owner;
            _target = target;
            _source = source;
            _flag = flag;
            _readSource = ExpressionTools.CompileGetter(source);
            _writableSource = source is MemberExpression member && ExpressionTools.IsWritable(member) ? member : null;
            _sourceObservation = new Observation(source, () => AssignmentDispatchDelegate(UpdateTarget));
            if (ToSource && _writableSource != null)
                _targetObservation = new Observation(target, () => AssignmentDispatchDelegate(UpdateSource), onlyOuterMember: true);
        }

        private EqualityFlag Direction
        {
            get
            {
                if (_flag == EqualityFlag.Disabled)
                    return EqualityFlag.Disabled;
                var direction = _flag & EqualityFlag.TwoWay;
                return direction == 0 ? EqualityFlag.Default : direction;
            }
        }

        private bool ToTarget => (Direction & EqualityFlag.ToTarget) != 0;

        private bool ToSource => (Direction & EqualityFlag.ToSource) != 0;

        private bool OneTime => (_flag & EqualityFlag.OneTime) != 0;

        public void Start()
        {
            if (Direction == EqualityFlag.Disabled)
                return;
            if (!OneTime)
                Resubscribe();
            if ((_flag & EqualityFlag.NoInitialTrigger) != 0)
                return;
            Action initial = ToTarget ? UpdateTarget : UpdateSource;
            if (_owner.IsDelayed)
                AssignmentDispatchDelegate(() => initial());
            else
                initial();
        }

        private void Resubscribe()
        {
            if (ToTarget)
                _sourceObservation.Subscribe();
            _targetObservation?.Subscribe();
        }

        private void UpdateTarget()
        {
            if (_owner.IsDisposed || _assigning)
                return;
            _assigning = true;
            try
            {
                var value = _readSource();
                if (!ExpressionTools.TryGetMember(_target, out var current)
                    || (_flag & EqualityFlag.Force) != 0
                    || !AreEqual(current, value))
                {
                    ExpressionTools.SetMember(_target, value);
                    if ((_flag & EqualityFlag.RereadValueAfterSet) != 0 && ToSource && _writableSource != null
                        && ExpressionTools.TryGetMember(_target, out var reread) && !AreEqual(reread, value))
                        ExpressionTools.SetMember(_writableSource, reread);
                }
            }
            finally
            {
                _assigning = false;
            }
            if (!OneTime)
                Resubscribe();
        }

        private void UpdateSource()
        {
            if (_owner.IsDisposed || _assigning || _writableSource == null)
                return;
            _assigning = true;
            try
            {
                if (ExpressionTools.TryGetMember(_target, out var value)
                    && (!ExpressionTools.TryGetMember(_writableSource, out var current) || !AreEqual(current, value)))
                    ExpressionTools.SetMember(_writableSource, value);
            }
            finally
            {
                _assigning = false;
            }
            if (!OneTime)
                Resubscribe();
        }

        private bool AreEqual(object a, object b)
        {
            if ((_flag & EqualityFlag.IgnoreNullToEmptyString) != 0)
            {
                a = a is null && _target.Type == typeof(string) ? string.Empty : a;
                b = b is null && _source.Type == typeof(string) ? string.Empty : b;
            }
            if ((_flag & EqualityFlag.AsString) != 0 && (a is string || b is string))
                return string.Equals(a?.ToString(), b?.ToString(), StringComparison.Ordinal);
            if ((_flag & EqualityFlag.Reference) != 0 && !(a is ValueType) && !(b is ValueType))
                return ReferenceEquals(a, b);
            if ((_flag & EqualityFlag.ContentEquality) != 0 && a is IEnumerable ea && b is IEnumerable eb && !(a is string))
                return SequenceEqual(ea, eb);
            return Equals(a, b);
        }

        private static bool SequenceEqual(IEnumerable a, IEnumerable b)
        {
            var ia = a.GetEnumerator();
            var ib = b.GetEnumerator();
            while (true)
            {
                var hasA = ia.MoveNext();
                var hasB = ib.MoveNext();
                if (hasA != hasB)
                    return false;
                if (!hasA)
                    return true;
                if (!Equals(ia.Current, ib.Current))
                    return false;
            }
        }

        public void Dispose()
        {
            _sourceObservation.Dispose();
            _targetObservation?.Dispose();
        }
    }
}
