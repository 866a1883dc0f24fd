/*
 * Loads one info page by slug and shows it either as native title, content and banner fields or as
 * a URL for a web view, depending on the content type the page returns. Start and the debounced
 * RetryCommand both run LoadInfo. LoadInfo moves State to InProgress, then to Default or Error; on
 * success it triggers LoadDataCommand with the content type so the view can pick its layout. In
 * web view mode the view reports page events through OnPageStarted, OnPageFinished and
 * OnPageError, and asks OverrideUrlHandlingIfNeccesary whether a link should be intercepted.
 */
using System;
using System.Threading.Tasks;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.UniversalLinks;

namespace Lanmerio.Common.InfoPages;

public class InfoPageViewModel : ScreenViewModel
{
    /// <summary>
    /// Navigation argument: Slug selects the page to load, and TabBarVisible feeds the
    /// TabBarVisible override. The InfoType constructor derives the slug with InfoTypeToSlug.
    /// </summary>
    public class Parameter
    {
        public string Slug { get; set; }
        public bool TabBarVisible { get; set; } = true;

        public Parameter()
        {
            Slug = "";
        }

        public Parameter(string slug)
        {
            Slug = slug;
        }

        public Parameter(InfoType infoType)
        {
            Slug = infoType.InfoTypeToSlug();
        }
    }

    public InfoContentType InfoContentType
    {
        get => _infoContentType;
        private set
        {
            if (_infoContentType == value)
                return;

            _infoContentType = value;
            RaisePropertyChanged(nameof(InfoContentType));
        }
    }

    public string InfoUrl
    {
        get => _infoUrl;
        private set
        {
            if (string.Equals(_infoUrl, value))
                return;

            _infoUrl = value;
            RaisePropertyChanged(nameof(InfoUrl));
        }
    }

    public string InfoTitle
    {
        get => _infoTitle;
        private set
        {
            if (string.Equals(_infoTitle, value))
                return;

            _infoTitle = value;
            RaisePropertyChanged(nameof(InfoTitle));
        }
    }

    /// <summary>
    /// This is recomputed on every read from InfoContent; the InfoContent setter raises the change
    /// for it, so bound views refresh.
    /// </summary>
    public string HtmlWrappedInfoContent => HtmlConverter.WrapIntoHtml(InfoContent);

    public string InfoContent
    {
        get => _infoContent;
        private set
        {
            if (string.Equals(_infoContent, value))
                return;

            _infoContent = value;
            // This is raised alongside InfoContent because HtmlWrappedInfoContent is derived from
            // it and has no setter of its own to notify.
            RaisePropertyChanged(nameof(HtmlWrappedInfoContent));
            RaisePropertyChanged(nameof(InfoContent));
        }
    }

    /// <summary>
    /// True only for a non-null, non-empty banner URL; the InfoBannerUrl setter raises its change
    /// event.
    /// </summary>
    public bool IsBannerVisible => !string.IsNullOrEmpty(InfoBannerUrl);

    public string InfoBannerUrl
    {
        get => _infoBannerUrl;
        private set
        {
            if (string.Equals(_infoBannerUrl, value))
                return;

            _infoBannerUrl = value;
            RaisePropertyChanged(nameof(IsBannerVisible));
            RaisePropertyChanged(nameof(InfoBannerUrl));
        }
    }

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
    /// LoadInfo writes this, and so do the web page callbacks, so whichever runs last decides what
    /// the view shows.
    /// </summary>
    public VisualState State
    {
        get => _state;
        set
        {
            if (_state == value)
                return;

            _state = value;
            RaisePropertyChanged(nameof(State));
        }
    }

    /// <summary>
    /// Loaded and Loading are aliases with the same values as Default (0) and InProgress (1), so
    /// comparing State to Loaded is the same test as comparing it to Default.
    /// </summary>
    public enum VisualState
    {
        Default,
        InProgress,
        Error,
        Loaded = Default,
        Loading = InProgress
    }

    private readonly IInfoPagesRepository _infoPagesRepository;
    private readonly IErrorTranslator _errorTranslator;
    private readonly IUniversalLinksService _universalLinksService;
    private readonly Parameter _parameter;

    private InfoContentType _infoContentType;
    string _infoUrl = "";
    string _infoTitle = "";
    string _infoContent = "";
    string _infoBannerUrl = "";
    /// <summary>
    /// These default error texts are shown until the error translator supplies others; OnPageError
    /// restores them.
    /// </summary>
    string _errorTitle = "Упс! Что-то пошло не так.";
    string _errorMessage = "Небольшие технические проблемы,\nпопробуйте обновить экран.";
    string _errorButtonText = "Повторить";
    /// <summary>
    /// The view model starts in InProgress so the view shows loading before Start has run LoadInfo.
    /// </summary>
    VisualState _state = VisualState.InProgress;

    /// <summary>
    /// Fires after a successful load with the resolved content type, once State has returned to
    /// Default.
    /// </summary>
    public UICommandStruct<InfoContentType> LoadDataCommand { get; } = new();
    /// <summary>
    /// Carries a URL that the view should open outside the app; OverrideUrlHandlingIfNeccesary
    /// triggers it.
    /// </summary>
    public UICommand<string> OpenSystemBrowserCommand { get; } = new();

    public UICommand RetryCommand { get; } = new();

    public InfoPageViewModel(IInfoPagesRepository infoPagesRepository, DefaultErrorTranslator defaultErrorTranslator,
        Parameter parameter, IUniversalLinksService universalLinksService)
    {
        _infoPagesRepository = infoPagesRepository;
        _errorTranslator = defaultErrorTranslator;
        _parameter = parameter;
        _universalLinksService = universalLinksService;

        // Retry clicks pass through PerformDebouncingTask before LoadInfo runs, and the
        // subscription is disposed with CloseDisposable when the screen closes.
        RetryCommand.PerformDebouncingTask(_ => LoadInfo())
            .Subscribe()
            .AddTo(CloseDisposable);
    }

    public override bool TabBarVisible => _parameter.TabBarVisible;

    public override async Task Start()
    {
        await base.Start();
        await LoadInfo();
    }

    public override async Task OnResumed()
    {
        await base.OnResumed();
        // Analytics are sent on every resume, not only on the first start.
        AppAnalytics.Firebase.Screen("Info", _parameter.Slug);
        AppAnalytics.AppMetrica.OpenLoyaltyRules();
    }

    private async Task LoadInfo()
    {
        // State is set before the await so the view shows progress during the request, including
        // when a retry starts from Error.
        State = VisualState.InProgress;

        var result = await _infoPagesRepository.InfoPage(_parameter.Slug);
        if (result.IsSuccess)
        {
            // The content type is assigned first so that the switch and LoadDataCommand both use
            // the new value.
            InfoContentType = result.Value.ContentType;

            // A content type other than Native or Webview sets no fields, yet State still becomes
            // Default and LoadDataCommand still fires.
            switch (InfoContentType)
            {
                case InfoContentType.Native:
                    LoadAsNative(result.Value);
                    break;
                case InfoContentType.Webview:
                    LoadAsWebView(result.Value);
                    break;
            }

            State = VisualState.Default;

            LoadDataCommand.Trigger(InfoContentType);
        }
        else
        {
            // On failure, only the error texts and State change; fields from an earlier successful
            // load keep their values.
            var (title, message) = _errorTranslator.Translate(result.Error);
            ErrorTitle = title;
            ErrorMessage = message;
            State = VisualState.Error;
        }
    }

    /// <summary>
    /// Copies the title, content and banner; each setter raises its change event only when the
    /// value actually differs.
    /// </summary>
    private void LoadAsNative(Models.InfoPage response)
    {
        InfoTitle = response.Title;
        InfoContent = response.Content;
        InfoBannerUrl = response.BannerUrl;
    }

    /// <summary>
    /// Only InfoUrl is set here; the native fields keep any earlier values.
    /// </summary>
    private void LoadAsWebView(Models.InfoPage response)
    {
        InfoUrl = response.Url;
    }

    public void RetryClick()
    {
        RetryCommand.Trigger();
    }

    /// <summary>
    /// Returns true when the link is consumed here and false to let the web view load it. The
    /// checks run in order: universal links first, then URLs ending in ".pdf" (case-sensitive),
    /// then URLs containing the vacancy path (case-insensitive). Both of the last two are sent to
    /// OpenSystemBrowserCommand. For example, a link ending in ".PDF" fails the pdf check and falls
    /// through to the later checks.
    /// </summary>
    public bool OverrideUrlHandlingIfNeccesary(string url)
    {
        if (_universalLinksService.ShouldHandleLink(url))
        {
            _universalLinksService.HandleLink(url);
            return true;
        }

        if (url.EndsWith(".pdf"))
        {
            OpenSystemBrowserCommand.Trigger(url);
            return true;
        }

        if (url.ContainsIgnoreCase("store.example/job/vacancy", StringComparison.OrdinalIgnoreCase))
        {
            OpenSystemBrowserCommand.Trigger(url);
            return true;
        }

        return false;
    }

    /// <summary>
    /// These callbacks come from the view's page loading and overwrite the State that LoadInfo set.
    /// </summary>
    public void OnPageStarted() => State = VisualState.InProgress;
    public void OnPageFinished() => State = VisualState.Default;

    /// <summary>
    /// The default texts are restored because a translated error from an earlier failed load may
    /// have replaced them.
    /// </summary>
    public void OnPageError()
    {
        ErrorTitle = "Упс! Что-то пошло не так.";
        ErrorMessage = "Небольшие технические проблемы,\nпопробуйте обновить экран.";
        State = VisualState.Error;
    }
}
