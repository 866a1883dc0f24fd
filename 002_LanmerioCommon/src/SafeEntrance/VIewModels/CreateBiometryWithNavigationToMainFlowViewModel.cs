/*
 * Variant of the PIN creation screen whose Close emits on NavigateToMainCommand instead of the
 * base close stream. After a successful creation, only NavigateToMainCommand fires, and
 * CloseCommand never does.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.SafeEntrance.Managers;
using Lanmerio.Common.SafeEntrance.ViewModels;

namespace Lanmerio.Common.SafeEntrance.VIewModels;

public class CreateBiometryWithNavigationToMainFlowViewModel : CreateBiometryViewModel
{
    private readonly Subject<Unit> _navigateToMain = new();

    public CreateBiometryWithNavigationToMainFlowViewModel(ISafeEntranceManager safeEntranceManager) : base(safeEntranceManager)
    {
    }

    public IObservable<Unit> NavigateToMainCommand => _navigateToMain.Debounce();

    protected override void Close()
    {
        _navigateToMain.OnNext(Unit.Default);
    }
}
