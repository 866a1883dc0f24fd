/*
 * Presents a single tutorial passed in through Parameter, reading its title, HTML-wrapped
 * description and URL straight from the Tutorial object. State is driven only by the view's web
 * page callbacks, and OnPageError restores the default error texts. Retry clicks go into a subject
 * and come out of ReloadCommand after a debounce; this view model loads nothing itself, so the
 * subscriber decides what a reload does. Links that the universal links service can handle are
 * intercepted, and all others are left to the web view.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages.Models;
using Lanmerio.Common.UniversalLinks;

namespace Lanmerio.Common.InfoPages;

public class TutorialViewModel : ScreenViewModel
{
    public class Parameter
    {
        public Tutorial Tutorial { get; }

        public Parameter(Tutorial tutorial)
        {
            Tutorial = tutorial;
        }
    }

    /// <summary>
    /// Here Error is 1 and InProgress is 2, the reverse of InfoPageViewModel.VisualState; Content
    /// and Loading are aliases of Default and InProgress.
    /// </summary>
    public enum VisualState
    {
        Default,
        Error,
        InProgress,
        Content = Default,
        Loading = InProgress
    }

    private readonly IUniversalLinksService _universalLinksService;
    private readonly Tutorial _tutorial;

    /// <summary>
    /// Every RetryClick pushes into this subject, which ReloadCommand debounces.
    /// </summary>
    private readonly Subject<Unit> _onRetry = new Subject<Unit>();

    string _errorTitle = "Упс! Что-то пошло не так.";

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

    string _errorMessage = "Небольшие технические проблемы,\nпопробуйте обновить экран.";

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

    /// <summary>
    /// Starts in InProgress so the view shows loading until OnPageFinished or OnPageError runs.
    /// </summary>
    private VisualState _state = VisualState.InProgress;

    public VisualState State
    {
        get => _state;
        private set
        {
            if (_state == value)
                return;

            _state = value;
            RaisePropertyChanged(nameof(State));
        }
    }

    /// <summary>
    /// These properties read through to the Tutorial and raise no change events, so later edits to
    /// that object are not pushed to the view.
    /// </summary>
    public TutorialContentType ContentType => _tutorial.ContentType;

    public string Title => _tutorial.Title;

    public string HtmlWrappedDescription => HtmlConverter.WrapIntoHtml(_tutorial.Description);

    public string Url => _tutorial.Url;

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
    /// Each read builds a new debounced sequence over _onRetry, so each subscriber gets its own
    /// debounce.
    /// </summary>
    public IObservable<Unit> ReloadCommand => _onRetry.Debounce(300);

    public TutorialViewModel(Parameter parameter, IUniversalLinksService universalLinksService)
    {
        _tutorial = parameter.Tutorial;
        _universalLinksService = universalLinksService;
    }

    public void RetryClick() => _onRetry.OnNext(Unit.Default);

    /// <summary>
    /// Returns true when the link was handed to the universal links service, and false to let the
    /// web view open it.
    /// </summary>
    public bool OverrideUrlHandlingIfNeccesary(string url)
    {
        if (_universalLinksService.ShouldHandleLink(url))
        {
            _universalLinksService.HandleLink(url);
            return true;
        }

        return false;
    }

    public void OnPageStarted() => State = VisualState.InProgress;
    public void OnPageFinished() => State = VisualState.Default;

    public void OnPageError()
    {
        ErrorTitle = "Упс! Что-то пошло не так.";
        ErrorMessage = "Небольшие технические проблемы,\nпопробуйте обновить экран.";
        State = VisualState.Error;
    }
}
