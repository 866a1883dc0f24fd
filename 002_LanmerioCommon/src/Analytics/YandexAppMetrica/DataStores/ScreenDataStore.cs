/*
 * Keeps an ordered list of the screens shown, held through weak references so the list does not
 * keep view models alive. Adding a screen puts it at the end, moving it there if it was already
 * listed, fires OnScreenChanged and returns a handle whose disposal removes it. The current and
 * previous screens are read from the end of the list. One lock guards every list access, and dead
 * references are pruned while reading and on every 255th add.
 */
using System;
using System.Collections.Generic;
using Lanmerio.Common.Base;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.Analytics.YandexAppMetrica.DataStores;

public class ScreenDataStore
{
    /// <summary>
    /// Invoked outside the lock after an add that changes the list. It gets the screen and its
    /// search query, and the returned Task is not awaited.
    /// </summary>
    public Func<IYandexMetricaScreenViewModel, string, Task>? OnScreenChanged;

    private readonly object _lock = new();
    /// <summary>
    /// Each entry keeps the search query read when the screen was added, next to its weak
    /// reference.
    /// </summary>
    private readonly List<(WeakReference<IYandexMetricaScreenViewModel>, string)> _screenViewModelTypeList = [];
    private int _addCounter;

    public IYandexMetricaScreenViewModel? GetCurrentScreenViewModelType() => GetElementFromEnd(0).Item1;

    /// <summary>
    /// Scans backward from offset entries before the end, removes the dead entries it passes and
    /// returns the first live one. For example, with [A, B(dead), C] and offset 1 it starts at B,
    /// removes it and returns A. An offset of 1 skips the last entry whether or not it is still
    /// alive.
    /// </summary>
    private (IYandexMetricaScreenViewModel?, string) GetElementFromEnd(int offset)
    {
        lock (_lock)
        {
            for (int i = _screenViewModelTypeList.Count - 1 - offset; i >= 0; i--)
            {
                (WeakReference<IYandexMetricaScreenViewModel> vm, string searchQuery) = _screenViewModelTypeList[i];

                if (vm.TryGetTarget(out IYandexMetricaScreenViewModel? model))
                {
                    return (model, searchQuery);
                }

                _screenViewModelTypeList.RemoveAt(i);
            }
        }

        return default;
    }

    public IYandexMetricaScreenViewModel? GetPreviousScreenViewModelType() => GetElementFromEnd(1).Item1;

    public IDisposable AddToListCurrentScreenViewModelType(ScreenViewModel vm)
    {
        // Screens that do not implement the metrica interface are not tracked, and the no-op
        // handle still lets callers dispose whatever comes back.
        if (vm is not IYandexMetricaScreenViewModel metricaVM)
        {
            return DummyDisposable.Instance;
        }

        IDisposable? removedElement = null;

        lock (_lock)
        {
            for (int i = 0, count = _screenViewModelTypeList.Count; i < count; i++)
            {
                var (refViewModel, _) = _screenViewModelTypeList[i];

                if (refViewModel.TryGetTarget(out IYandexMetricaScreenViewModel? screenViewModel) && vm == screenViewModel)
                {
                    // Adding the screen that is already last changes nothing: no event fires and
                    // the handle is a no-op.
                    if (i == (_screenViewModelTypeList.Count - 1))
                    {
                        return DummyDisposable.Instance;
                    }

                    // The earlier occurrence is removed so the screen appears once, at the end. In
                    // this case the returned handle does nothing on dispose.
                    _screenViewModelTypeList.RemoveAt(i);
                    removedElement = DummyDisposable.Instance;
                    break;
                }
            }
            
            _screenViewModelTypeList.Add((new(metricaVM), metricaVM.SearchQuery));
        }

        Cleanup();

        OnScreenChanged?.Invoke(metricaVM, metricaVM.SearchQuery);
        return removedElement ?? new Remover(this, metricaVM);
    }

    private void Cleanup()
    {
        // Interlocked keeps the count right across threads, so only every 255th add pays for the
        // full scan.
        if (Interlocked.Increment(ref _addCounter) % 255 != 0)
        {
            return;
        }
        
        lock (_lock)
        {
            for (int i = 0; i < _screenViewModelTypeList.Count; i++)
            {
                var (reference, _)  = _screenViewModelTypeList[i];
                if (!reference.TryGetTarget(out _))
                {
                    // The i-- checks the same index again, because RemoveAt shifts the later
                    // entries down.
                    _screenViewModelTypeList.RemoveAt(i--);
                }
            }
        }
    }

    private void RemoveReference(IYandexMetricaScreenViewModel vm)
    {
        lock (_lock)
        {
            for (int i = 0; i < _screenViewModelTypeList.Count; i++)
            {
                var (refViewModel, _) = _screenViewModelTypeList[i];

                // Matches by reference, so only the exact instance this handle was created for is
                // removed.
                if (refViewModel.TryGetTarget(out IYandexMetricaScreenViewModel? screenViewModel) && vm == screenViewModel)
                {
                    _screenViewModelTypeList.RemoveAt(i);
                }
            }
        }
    }
    
    
    private sealed class DummyDisposable : IDisposable
    {
        public static DummyDisposable Instance { get; } = new();
        public void Dispose() { }
    }

    private sealed class Remover : IDisposable
    {
        private readonly ScreenDataStore _store;
        private readonly IYandexMetricaScreenViewModel _vm;

        public Remover(ScreenDataStore store, IYandexMetricaScreenViewModel vm)
        {
            _store = store;
            _vm = vm;
        }

        public void Dispose()
        {
            _store.RemoveReference(_vm);
        }
    }
}
