/*
 * Loads the list of tutorials from the repository and lets the user open one. Start and debounced
 * retry clicks both run LoadTutorials. LoadTutorials sets State to InProgress, then either to
 * Error with translated texts or to Default after refilling the list. Tutorial clicks go through a
 * subject and come out of NavigateNextCommand after a debounce, wrapped as a
 * TutorialViewModel.Parameter for navigation.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages.Models;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.InfoPages;

public class TutorialsIntermediateViewModel : ScreenViewModel
{
    public enum VisualState
    {
        Default,
        Error,
        InProgress,
        Main = Default,
        Loading = InProgress
    }

    private readonly IInfoPagesRepository _infoPagesRepository;
    private readonly IErrorTranslator _errorTranslator;
    private readonly Subject<Tutorial> _navigateNext = new Subject<Tutorial>();
    private readonly Subject<Unit> _onRetry = new Subject<Unit>();

    /// <summary>
    /// With no initializer, State starts at Default (0), unlike the other info screens that start
    /// in InProgress; LoadTutorials switches it to InProgress before requesting data.
    /// </summary>
    private VisualState _state;

    public TutorialsIntermediateViewModel(IInfoPagesRepository infoPagesRepository,
        DefaultErrorTranslator errorTranslator)
    {
        _infoPagesRepository = infoPagesRepository;
        _errorTranslator = errorTranslator;
        // Retry clicks run LoadTutorials through PerformDebouncingTask, and the subscription is
        // disposed with CloseDisposable.
        _onRetry.PerformDebouncingTask(_ => LoadTutorials()).Subscribe().AddTo(CloseDisposable);
    }

    public VisualState State
    {
        get => _state;
        private set
        {
            if (_state == value)
            {
                return;
            }

            _state = value;
            RaisePropertyChanged(nameof(State));
        }
    }

    public string ScreenTitle => "Обучающие инструкции";

    /// <summary>
    /// There is no default error text here; the translator fills these on the first failure.
    /// </summary>
    string _errorTitle = "";

    public string ErrorTitle
    {
        get => _errorTitle;
        private set
        {
            if (string.Equals(_errorTitle, value))
                return;

            _errorTitle = value;
            RaisePropertyChanged(nameof(ErrorTitle));
        }
    }

    string _errorMessage = "";

    public string ErrorMessage
    {
        get => _errorMessage;
        private set
        {
            if (string.Equals(_errorMessage, value))
                return;

            _errorMessage = value;
            RaisePropertyChanged(nameof(ErrorMessage));
        }
    }

    string _errorButtonText = "Повторить";

    public string ErrorButtonText
    {
        get => _errorButtonText;
        private set
        {
            if (string.Equals(_errorButtonText, value))
                return;

            _errorButtonText = value;
            RaisePropertyChanged(nameof(ErrorButtonText));
        }
    }

    /// <summary>
    /// Each read builds a new pipeline, and Select creates a fresh Parameter for each tutorial that
    /// passes the debounce.
    /// </summary>
    public IObservable<TutorialViewModel.Parameter> NavigateNextCommand =>
        _navigateNext
            .Debounce(300)
            .Select(x => new TutorialViewModel.Parameter(x));

    /// <summary>
    /// Loads refill this same instance in place with ReplaceRange, so bindings see the new items
    /// without a TutorialModels property change.
    /// </summary>
    private ObservableRangeCollection<Tutorial> _tutorialModels = new ObservableRangeCollection<Tutorial>();

    public ObservableRangeCollection<Tutorial> TutorialModels
    {
        get => _tutorialModels;
        private set
        {
            if (Equals(_tutorialModels, value)) return;
            _tutorialModels = value;
            RaisePropertyChanged(nameof(TutorialModels));
        }
    }

    public void NavigateNextClick(Tutorial tutorial)
    {
        _navigateNext.OnNext(tutorial);
    }

    public void OnRetryClick()
    {
        _onRetry.OnNext(Unit.Default);
    }

    public override async Task Start()
    {
        await base.Start();
        await LoadTutorials();
    }

    private async Task LoadTutorials()
    {
        State = VisualState.InProgress;
        Result<List<Tutorial>, DomainError> result = await _infoPagesRepository.Tutorials();

        // On failure the list keeps whatever an earlier successful load put in it.
        if (result.IsFailure)
        {
            State = VisualState.Error;
            var (title, message) = _errorTranslator.Translate(result.Error);
            ErrorTitle = title;
            ErrorMessage = message;
            return;
        }

        // ReplaceRange swaps in the whole result; an empty result leaves the screen in Default
        // with no items.
        TutorialModels.ReplaceRange(result.Value);
        State = VisualState.Default;
    }
}
