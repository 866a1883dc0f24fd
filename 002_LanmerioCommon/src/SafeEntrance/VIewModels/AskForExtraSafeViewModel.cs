/*
 * View model for the offer to protect the app with a PIN. It exposes fixed Russian texts and three
 * signal streams. It stores the user's choice in the shared safe-entrance context as the int value
 * of an ExtraSafeStates member. Start writes Reject, so if neither button is pressed the stored
 * choice stays a refusal. UseClick switches it to Use and RejectClick writes Reject again, each
 * followed by its own signal.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.SafeEntrance.Enums;
using Lanmerio.Common.SafeEntrance.Managers;

namespace Lanmerio.Common.SafeEntrance.VIewModels;

public class AskForExtraSafeViewModel : ScreenViewModel
{
    private readonly ISafeEntranceContext _safeEntranceContext;
    private readonly INavigationService _navigationService;

    /// <summary>
    /// These are plain Rx subjects with no replay, so a subscriber that attaches after a click does
    /// not receive that click.
    /// </summary>
    private readonly Subject<Unit> _use = new();
    private readonly Subject<Unit> _reject = new();
    private readonly Subject<Unit> _openSafeEntranceScreen = new();

    public AskForExtraSafeViewModel(ISafeEntranceContext safeEntranceContext, INavigationService navigationService)
    {
        _safeEntranceContext = safeEntranceContext;
        _navigationService = navigationService;
    }

    public string Subtitle => "Дополнительная защита приложения";

    public string Description => "Позаботьтесь о безопасности, используйте \nPIN-код для входа в приложение.";

    public string UseString => "Использовать";

    public string Reject => "Отказаться";

    public IObservable<Unit> UseCommand => _use;
    public IObservable<Unit> RejectCommand => _reject;
    public IObservable<Unit> OpenSafeEntranceScreenCommand => _openSafeEntranceScreen;

    public override async Task Start()
    {
        await base.Start();
        // This runs after base.Start has completed, and it resets any earlier choice to Reject
        // each time the screen starts.
        _safeEntranceContext.ExtraSafeState = (int)ExtraSafeStates.Reject;
    }

    public void UseClick()
    {
        // The safe entrance screen signal fires before ExtraSafeState changes to Use, so
        // subscribers to it still see Reject.
        _openSafeEntranceScreen.OnNext(Unit.Default);
        _safeEntranceContext.ExtraSafeState = (int)ExtraSafeStates.Use;
        _use.OnNext(Unit.Default);
    }

    public void RejectClick()
    {
        // This writes Reject before the signal goes out, so subscribers to RejectCommand read the
        // updated state.
        _safeEntranceContext.ExtraSafeState = (int)ExtraSafeStates.Reject;
        _reject.OnNext(Unit.Default);
    }
}
