/*
 * Screen shown after picking a region outside the program. Start fills Title with the region name
 * stored in the pilot manager, plus a fixed explanatory Description. Proceed emits on the
 * regular-flow stream and then completes the pilot manager's pending flow task. That task is the
 * one ShowPilotFlowAsync awaits.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Pilot.Managers;

namespace Lanmerio.Common.Pilot.ViewModels;

public class NewApplicationAvailableViewModel : ScreenViewModel
{
    private readonly IPilotManager _pilotManager;

    public NewApplicationAvailableViewModel(IPilotManager pilotManager)
    {
        _pilotManager = pilotManager;
    }

    private string _title      = string.Empty;
    private string _description = string.Empty;

    public string Title
    {
        get => _title;
        private set
        {
            // Ordinal equality skips setting the same text again, so bindings get no redundant
            // PropertyChanged events.
            if (string.Equals(_title, value, StringComparison.Ordinal))
            {
                return;
            }

            _title = value;
            RaisePropertyChanged(nameof(Title));
        }
    }

    public string Description
    {
        get => _description;
        private set
        {
            if (string.Equals(_description, value, StringComparison.Ordinal))
            {
                return;
            }

            _description = value;
            RaisePropertyChanged(nameof(Description));
        }
    }

    public string ProceedButtonTitle => "Далее";

    /// <summary>
    /// Subscribers see _proceedRegularAppFlow only through the Debounce extension, never the raw
    /// subject.
    /// </summary>
    public IObservable<Unit> ProceedRegularAppFlowCommand => _proceedRegularAppFlow.Debounce();

    private readonly Subject<Unit> _proceedUploadNewAppFlow = new();
    private readonly Subject<Unit> _proceedRegularAppFlow   = new();

    public void Proceed()
    {
        // Navigation is signalled first. Completing the pilot flow afterwards releases whoever
        // awaits ShowPilotFlowAsync.
        _proceedRegularAppFlow.OnNext(Unit.Default);
        _pilotManager.SetResultForPilotFlow();
    }

    public override async Task Start()
    {
        await base.Start();
        // When no region has been stored, SelectedRegion is null and the title ends with an empty
        // name rather than throwing.
        Title = "Внимание!\n" +
                "Ваш регион — " + (_pilotManager.SelectedRegion?.Name ?? string.Empty);

        Description = "Вы скачали тестовую версию приложения с новой Программой Лояльности, которая, к сожалению, " +
                      "на данный момент недоступна в вашем регионе.\n" +
                      "\n" +
                      "Вы можете вступить в Программу, но воспользоваться ей — нет.";
    }
}
