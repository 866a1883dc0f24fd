/*
 * Drives a paged onboarding screen. Start calls Load, which asks OnboardingsManager for the
 * onboardings at the position given in Parameter, wraps each one in an OnboardingItemViewModel and
 * moves State from InProgress to Default or Error. The Next, Prev and Details commands either move
 * CurrentOnboardingIndex through the list or run the current item's button action. Moving past the
 * last item fires FinishCommand, which raises AuthCommand at the AppStart position and
 * CloseCommand at any other. Item views and button presses are reported to AppMetrica with the
 * item's title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool.Onboardings.Models;
using static Lanmerio.Common.Analytics.AppAnalytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.UniversalLinks;
using AsyncAwaitBestPractices;

namespace Lanmerio.Common.AdminTool.Onboardings
{
    public class OnboardingsViewModel : ScreenViewModel
    {
        /// <summary>
        /// Carries the screen position. It selects which onboardings Load fetches and where
        /// FinishCommand leads, and it decides whether Native, WebView and Deeplink buttons act or
        /// only advance.
        /// </summary>
        private readonly Parameter _parameter;

        private readonly OnboardingsManager _manager;
        private readonly DefaultErrorTranslator _errorTranslator;
        private readonly IUniversalLinksService _universalLinksService;

        public OnboardingsViewModel(
            Parameter parameter,
            OnboardingsManager manager,
            DefaultErrorTranslator errorTranslator,
            IUniversalLinksService universalLinksService)
        {
            _parameter = parameter;
            _manager = manager;
            _errorTranslator = errorTranslator;
            _universalLinksService = universalLinksService;

            // Reload runs Load through PerformDebouncingTask; like every command subscription
            // here, it is released with CloseDisposable.
            ReloadCommand
                .PerformDebouncingTask(Load)
                .Subscribe()
                .AddTo(CloseDisposable);

            NextCommand
                .Subscribe(_ => OnNextOnboarding())
                .AddTo(CloseDisposable);

            PrevCommand
                .Subscribe(_ => OnPrevOnboarding())
                .AddTo(CloseDisposable);

            DetailsCommand
                .Subscribe(OpenDetails)
                .AddTo(CloseDisposable);

            // Ends the flow: at AppStart the user is sent on to authorisation, elsewhere the
            // screen closes. Load, OnNextOnboarding and several button actions all end up here.
            FinishCommand
                .Subscribe(_ =>
                {
                    if (_parameter.Position == OnboardingPositionType.AppStart)
                        AuthCommand.Trigger();
                    else
                        CloseCommand.Trigger();
                })
                .AddTo(CloseDisposable);
        }

        /// <summary>
        /// Starts as InProgress, so the view shows loading before Start has run Load.
        /// </summary>
        private VisualState state = VisualState.InProgress;

        public VisualState State
        {
            get => state;
            private set
            {
                // Equal values return early, so bindings get PropertyChanged only on a real
                // change; the other properties use the same guard.
                if (state == value) return;
                state = value;
                RaisePropertyChanged();
            }
        }

        private string errorTitle = string.Empty;

        public string ErrorTitle
        {
            get => errorTitle;
            private set
            {
                if (String.Equals(errorTitle, value, StringComparison.Ordinal)) return;
                errorTitle = value;
                RaisePropertyChanged();
            }
        }

        private string errorMessage = string.Empty;

        public string ErrorMessage
        {
            get => errorMessage;
            private set
            {
                if (String.Equals(errorMessage, value, StringComparison.Ordinal)) return;
                errorMessage = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Load replaces this list as a whole; Onboardings exposes the current list read-only.
        /// </summary>
        private List<OnboardingItemViewModel> _onboardings = new List<OnboardingItemViewModel>();
        public IReadOnlyList<OnboardingItemViewModel> Onboardings => _onboardings;

        /// <summary>
        /// Plain public fields that offer length limits to the view; this class does not apply them
        /// to the texts.
        /// </summary>
        public int HeaderMaxLength = 70;
        public int DescriptionMaxLength = 140;
        public string SkipButtonText => "Далее";

        private int onboardingCount;

        public int OnboardingCount
        {
            get => onboardingCount;
            private set
            {
                if (onboardingCount == value) return;
                onboardingCount = value;
                RaisePropertyChanged();
            }
        }

        private bool isSingleOnboarding;

        public bool IsSingleOnboarding
        {
            get => isSingleOnboarding;
            private set
            {
                if (isSingleOnboarding == value) return;
                isSingleOnboarding = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Zero-based position in _onboardings; only OnNextOnboarding and OnPrevOnboarding change
        /// it.
        /// </summary>
        private int currentOnboardingIndex;

        public int CurrentOnboardingIndex
        {
            get => currentOnboardingIndex;
            private set
            {
                if (currentOnboardingIndex == value) return;
                currentOnboardingIndex = value;
                RaisePropertyChanged();
            }
        }

        private UICommand<OnboardingItemViewModel> detailsCommand = new UICommand<OnboardingItemViewModel>();

        public UICommand<OnboardingItemViewModel> DetailsCommand
        {
            get => detailsCommand;
            private set
            {
                if (Equals(detailsCommand, value)) return;
                detailsCommand = value;
                RaisePropertyChanged();
            }
        }

        private UICommand reloadCommand = new UICommand();

        public UICommand ReloadCommand
        {
            get => reloadCommand;
            private set
            {
                if (Equals(reloadCommand, value)) return;
                reloadCommand = value;
                RaisePropertyChanged();
            }
        }

        private UICommand closeCommand = new UICommand();

        public UICommand CloseCommand
        {
            get => closeCommand;
            private set
            {
                if (Equals(closeCommand, value)) return;
                closeCommand = value;
                RaisePropertyChanged();
            }
        }

        private UICommand finishCommand = new UICommand();

        public UICommand FinishCommand
        {
            get => finishCommand;
            private set
            {
                if (Equals(finishCommand, value)) return;
                finishCommand = value;
                RaisePropertyChanged();
            }
        }

        private UICommand nextCommand = new UICommand();

        public UICommand NextCommand
        {
            get => nextCommand;
            private set
            {
                if (Equals(nextCommand, value)) return;
                nextCommand = value;
                RaisePropertyChanged();
            }
        }

        private UICommand prevCommand = new UICommand();

        public UICommand PrevCommand
        {
            get => prevCommand;
            private set
            {
                if (Equals(prevCommand, value)) return;
                prevCommand = value;
                RaisePropertyChanged();
            }
        }

        private UICommand<WebViewModel.Parameter> webCommand = new UICommand<WebViewModel.Parameter>();

        public UICommand<WebViewModel.Parameter> WebCommand
        {
            get => webCommand;
            private set
            {
                if (Equals(webCommand, value)) return;
                webCommand = value;
                RaisePropertyChanged();
            }
        }

        private UICommand authCommand = new UICommand();

        public UICommand AuthCommand
        {
            get => authCommand;
            private set
            {
                if (Equals(authCommand, value)) return;
                authCommand = value;
                RaisePropertyChanged();
            }
        }

        private UICommand<string> deeplinkCommand = new UICommand<string>();

        public UICommand<string> DeeplinkCommand
        {
            get => deeplinkCommand;
            private set
            {
                if (Equals(deeplinkCommand, value)) return;
                deeplinkCommand = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Set on the first successful load, so OnboardingShown is reported once per view model
        /// even if Reload fetches the list again.
        /// </summary>
        private bool _countedShow = false;

        public override async Task Start()
        {
            await base.Start();

            await Load();
        }

        public void CloseButtonClick()
        {
            // Reports the title of the item currently on screen, sending empty text when the title
            // is null.
            AppMetrica.TrackEvent("onboardingSkip", ("onboardingName", _onboardings[CurrentOnboardingIndex].Title ?? ""));
        }

        private async Task Load()
        {
            State = VisualState.InProgress;

            var onboardingResult = await _manager.GetOnboardings(_parameter.Position);
            if (onboardingResult.IsFailure)
            {
                // On failure the screen switches to Error and stores the translated title and
                // message for display; the list is left as it was.
                State = VisualState.Error;
                (ErrorTitle, ErrorMessage) = _errorTranslator.Translate(onboardingResult.Error);
                return;
            }

            // An empty result finishes the flow at once without showing anything, and State stays
            // at InProgress.
            if (onboardingResult.Value.Count() == 0)
            {
                FinishCommand.Trigger();
                return;
            }

            _onboardings = onboardingResult.Value.Select(o => new OnboardingItemViewModel(o)).ToList();

            OnboardingCount = _onboardings.Count;

            // Reports each fetched onboarding to the manager as shown at this position; the guard
            // keeps a reload from counting them again.
            if (!_countedShow)
            {
                _countedShow = true;
                foreach (var onboarding in onboardingResult.Value)
                {
                    _manager.OnboardingShown(onboarding.Id, _parameter.Position);
                }
            }

            // Tells the view how many items there are: one fetched item gives true, three give
            // false.
            IsSingleOnboarding = OnboardingCount == 1;

            // Only the first item's view is tracked here; later views are tracked whenever the
            // index moves.
            AppMetrica.TrackEvent("onboardingView", ("onboardingName", _onboardings.First().Title ?? ""));

            State = VisualState.Default;
        }

        private void OnNextOnboarding()
        {
            // On the last item, Next finishes instead of moving. With 3 items, index 2 triggers
            // FinishCommand, while index 1 moves to 2.
            if (CurrentOnboardingIndex == OnboardingCount - 1)
            {
                FinishCommand.Trigger();
                return;
            }

            CurrentOnboardingIndex++;
            
            AppMetrica.TrackEvent("onboardingView", ("onboardingName", _onboardings[CurrentOnboardingIndex].Title ?? ""));
        }

        private void OnPrevOnboarding()
        {
            // Clamped at zero, so Prev on the first item stays there, but the view event is still
            // sent again for that item.
            CurrentOnboardingIndex = Math.Max(CurrentOnboardingIndex - 1, 0);
            
            AppMetrica.TrackEvent("onboardingView", ("onboardingName", _onboardings[CurrentOnboardingIndex].Title ?? ""));
        }

        /// <summary>
        /// Runs the button action of the given item; a null item or model just advances like Next.
        /// </summary>
        private void OpenDetails(OnboardingItemViewModel itemViewModel)
        {
            // The event is sent before the null check, and it reads Title and ButtonText from
            // itemViewModel, falling back to empty text when there is none.
            AppMetrica.TrackEvent("onboardingButton", ("onboardingName", itemViewModel?.Title ?? ""), ("buttonName", itemViewModel?.ButtonText ?? ""));
            
            var model = itemViewModel?.Model;
            if (model == null)
            {
                NextCommand.Trigger();
                return;
            }

            switch (model.ActionType)
            {
                case OnboardingActionType.Native:
                {
                    // At AppStart the Native, WebView and Deeplink actions are skipped, and the
                    // button only advances to the next item.
                    if (_parameter.Position == OnboardingPositionType.AppStart)
                    {
                        NextCommand.Trigger();
                        return;
                    }
                    // Opens the web screen with inline content instead of a URL; the index does
                    // not change.
                    WebCommand.Trigger(new WebViewModel.Parameter
                    {
                        Content = model.NativeContent
                    });
                    break;
                }
                case OnboardingActionType.WebView:
                {
                    if (_parameter.Position == OnboardingPositionType.AppStart)
                    {
                        NextCommand.Trigger();
                        return;
                    }
                    WebCommand.Trigger(new WebViewModel.Parameter
                    {
                        Url = model.WebViewUrl
                    });
                    break;
                }
                case OnboardingActionType.Deeplink:
                {
                    if (_parameter.Position == OnboardingPositionType.AppStart)
                    {
                        NextCommand.Trigger();
                        return;
                    }
                    // The deeplink is forwarded only when the universal links service accepts it;
                    // otherwise the press does nothing and the index stays where it is.
                    if (_universalLinksService.ShouldHandleLink(model.Deeplink))
                    {
                        DeeplinkCommand.Trigger(model.Deeplink);
                    }
                    break;
                }
                case OnboardingActionType.Clipboard:
                {
                    // The clipboard write is started and not awaited, so the flow advances right
                    // away.
                    Microsoft.Maui.ApplicationModel.DataTransfer.Clipboard.SetTextAsync(model.ClipboardContent).SafeFireAndForget();
                    NextCommand.Trigger();
                    break;
                }
                case OnboardingActionType.Close:
                {
                    // Close only advances, so on the last item it finishes the flow through
                    // OnNextOnboarding.
                    NextCommand.Trigger();
                    break;
                }
            }
        }

        /// <summary>
        /// Default is set after a successful load, InProgress while loading, and Error when the
        /// fetch fails.
        /// </summary>
        public enum VisualState
        {
            Default,
            InProgress,
            Error
        }

        /// <summary>
        /// Navigation argument for this screen; its position is fixed when it is built.
        /// </summary>
        public class Parameter
        {
            public Parameter(OnboardingPositionType position)
            {
                Position = position;
            }

            public OnboardingPositionType Position { get; }
        }
    }
}
