using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Maui.Storage;

namespace Lanmerio.Common.Networking;

/// <summary>
/// Keeps the selected backend environment in the preferences, so a switch from the developer menu
/// survives a restart. Handlers of EnvironmentChangedWeak are held through weak references to
/// their targets, so a subscriber is not kept alive by this singleton.
/// </summary>
public class EnvironmentManager : IEnvironmentManager
{
    private const string EnvironmentKey = "CurrentEnvironment";

    private readonly List<(WeakReference Target, MethodInfo Method, Action<Environment> Static)> _handlers = new();

    public Environment CurrentEnvironment
    {
        // Production is the value when nothing has been stored.
        get => (Environment)Preferences.Get(EnvironmentKey, (int)Environment.Production);
        set
        {
            // Setting the current value again writes nothing and raises no event.
            if (value == CurrentEnvironment)
                return;

            Preferences.Set(EnvironmentKey, (int)value);
            RaiseEnvironmentChanged(value);
        }
    }

    public event Action<Environment> EnvironmentChangedWeak
    {
        add
        {
            lock (_handlers)
            {
                // A delegate without a target is held strongly. An instance handler keeps only a
                // weak reference to its target plus the method, so it fires only while something
                // else holds that target.
                _handlers.Add(value.Target is null
                    ? (null, null, value)
                    : (new WeakReference(value.Target), value.Method, null));
            }
        }
        remove
        {
            lock (_handlers)
            {
                // Matches by the static delegate, or by the same live target and method. Every
                // matching entry goes, so a handler added twice is removed at once.
                _handlers.RemoveAll(h => h.Static == value
                    || (h.Target != null && ReferenceEquals(h.Target.Target, value.Target) && h.Method == value.Method));
            }
        }
    }

    private void RaiseEnvironmentChanged(Environment environment)
    {
        var alive = new List<Action<Environment>>();
        lock (_handlers)
        {
            // Entries whose targets were collected are pruned only here, when the event is raised.
            _handlers.RemoveAll(h => h.Target != null && !h.Target.IsAlive);
            foreach (var handler in _handlers)
            {
                if (handler.Static != null)
                {
                    alive.Add(handler.Static);
                    continue;
                }

                var target = handler.Target.Target;
                if (target != null)
                    alive.Add((Action<Environment>)handler.Method.CreateDelegate(typeof(Action<Environment>), target));
            }
        }

        // Handlers run outside the lock, so one may subscribe or unsubscribe from inside without
        // deadlock. Such changes apply from the next raise.
        foreach (var handler in alive)
            handler(environment);
    }
}
