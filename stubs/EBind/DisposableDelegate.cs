// Stand-in for the EBind package (not served by the registry): DisposableDelegate wraps an event handler
// with the code that detaches it. It converts implicitly to the handler, so it can be attached with +=,
// and Dispose runs the detach code once, with that same handler.
using System;

namespace EBind;

public sealed class DisposableDelegate<T> : IDisposable
    where T : Delegate
{
    private readonly T _handler;
    private Action<T> _unsubscribe;

    public DisposableDelegate(T handler, Action<T> unsubscribe)
    {
        _handler = handler ?? throw new ArgumentNullException(nameof(handler));
        _unsubscribe = unsubscribe ?? throw new ArgumentNullException(nameof(unsubscribe));
    }

    public static implicit operator T(DisposableDelegate<T> disposableDelegate) => disposableDelegate._handler;

    public void Dispose()
    {
        var unsubscribe = System.Threading.Interlocked.Exchange(ref _unsubscribe, null);
        unsubscribe?.Invoke(_handler);
    }
}
