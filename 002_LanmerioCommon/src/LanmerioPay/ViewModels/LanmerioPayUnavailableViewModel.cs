/*
 * Screen model for the notice that the pay account is unavailable: fixed title and button texts,
 * and Close pushes a signal that the view observes through CloseCommand.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Base;

namespace Lanmerio.Common.LanmerioPay.ViewModels;

public class LanmerioPayUnavailableViewModel : ScreenViewModel
{
    private readonly Subject<Unit> _closeCommand = new();

    public string Title => "Счет Вега Pay\nбольше не доступен.";
    public string ButtonName => "Понятно";

    /// <summary>
    /// Passed through the project's Debounce extension with 300 before reaching subscribers.
    /// </summary>
    public IObservable<Unit> CloseCommand => _closeCommand.Debounce(300);

    public void Close()
    {
        _closeCommand.OnNext(Unit.Default);
    }
}
