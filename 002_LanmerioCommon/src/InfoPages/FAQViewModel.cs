/*
 * Shows a list of FAQ entries for the FAQ type passed in through Parameter, with loading and error
 * states. Start loads the list once, and RetryClick sends later reloads through a subject wired in
 * the constructor. Both routes reach LoadFAQ, which sets State to InProgress, asks
 * IInfoPagesRepository for the entries, and then either refills FAQEntries and returns to Default
 * or fills the error texts through the error translator and switches to Error. OnResumed only
 * records analytics and a log entry on each resume.
 */
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages.Models;
using Lanmerio.Common.Logs;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

namespace Lanmerio.Common.InfoPages
{
    public class FAQViewModel : ScreenViewModel
    {
        public class Parameter
        {
            public FAQType Type { get; }

            public Parameter(FAQType type)
            {
                Type = type;
            }
        }

        /// <summary>
        /// Aliases share their underlying values: Managing equals InProgress (1) and Bottom equals
        /// Default (0). A view that compares against Managing therefore matches InProgress, and
        /// switching State between two aliased names raises no PropertyChanged.
        /// </summary>
        public enum VisualState
        {
            Default,
            InProgress,
            Error,
            Managing = InProgress,
            Bottom = Default
        }

        /// <summary>
        /// LoadFAQ never assigns this property; it changes the existing collection in place. Change
        /// notifications for the entries therefore come from the collection itself, and this setter
        /// only fires when a caller swaps in a different instance.
        /// </summary>
        public ObservableRangeCollection<FAQEntry> FAQEntries
        {
            get => _FAQEntries;
            set
            {
                if (Equals(_FAQEntries, value)) return;
                _FAQEntries = value;
                RaisePropertyChanged(nameof(FAQEntries));
            }
        }

        public string ScreenTitle => "Вопросы и ответы";
        public string ErrorTitle
        {
            get => _ErrorTitle;
            private set
            {
                if (string.Equals(_ErrorTitle, value)) return;
                _ErrorTitle = value;
                RaisePropertyChanged(nameof(ErrorTitle));
            }
        }

        public string ErrorMessage
        {
            get => _ErrorMessage;
            private set
            {
                if (string.Equals(_ErrorMessage, value)) return;
                _ErrorMessage = value;
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }

        public string ErrorButtonText
        {
            get => _ErrorButtonText;
            private set
            {
                if (string.Equals(_ErrorButtonText, value)) return;
                _ErrorButtonText = value;
                RaisePropertyChanged(nameof(ErrorButtonText));
            }
        }

        /// <summary>
        /// Because of the equality guard, the view is notified only on a real transition, for
        /// example Default to InProgress. Setting InProgress twice in a row raises one
        /// notification.
        /// </summary>
        public VisualState State
        {
            get => _State;
            private set
            {
                if (_State == value)
                    return;
                _State = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        /// <summary>
        /// RetryClick pushes into this subject, and the constructor's pipeline turns each push into
        /// a LoadFAQ call.
        /// </summary>
        readonly Subject<System.Reactive.Unit> _onRetry = new Subject<System.Reactive.Unit>();
        private readonly Parameter _parameter;
        private readonly IInfoPagesRepository _infoPagesRepository;
        private readonly ILogService _logService;
        private readonly IErrorTranslator _errorTranslator;
        private ObservableRangeCollection<FAQEntry> _FAQEntries = new ObservableRangeCollection<FAQEntry>();
        private string _ErrorTitle = "";
        private string _ErrorMessage = "";
        private string _ErrorButtonText = "Повторить";
        /// <summary>
        /// This field keeps its default value, Default, until the first LoadFAQ sets InProgress.
        /// </summary>
        private VisualState _State;
        public FAQViewModel(Parameter parameter, IInfoPagesRepository infoPagesRepository, ILogService  logService, DefaultErrorTranslator errorTranslator)
        {
            _parameter = parameter;
            _infoPagesRepository = infoPagesRepository;
            _logService = logService;
            _errorTranslator = errorTranslator;
            // Retry pushes pass through PerformDebouncingTask before LoadFAQ runs. The
            // subscription is added to CloseDisposable, which ties its lifetime to the screen.
            _onRetry
                .PerformDebouncingTask(_ => LoadFAQ())
                .Subscribe()
                .AddTo(CloseDisposable);
        }

        /// <summary>
        /// The first load awaits LoadFAQ directly instead of going through the retry subject, and
        /// it runs after base.Start has finished.
        /// </summary>
        public override async Task Start()
        {
            await base.Start();
            await LoadFAQ();
        }

        /// <summary>
        /// The Firebase screen event, the AppMetrica event and the user-action log entry are sent
        /// on every resume, not only the first.
        /// </summary>
        public override async Task OnResumed()
        {
            await base.OnResumed();
            AppAnalytics.Firebase.Screen("info_faq");
            AppAnalytics.AppMetrica.OpenLoyaltyQuestions();
            _logService.LogInfo(nameof(FAQViewModel), "Открыт экран FAQ", LogType.UserAction, SystemType.MobileApp);

        }

        public void RetryClick()
        {
            _onRetry.OnNext(System.Reactive.Unit.Default);
        }

        /// <summary>
        /// Any result from the repository replaces the previous visible state. Success shows the
        /// new entries, and failure switches to Error while leaving the old entries in the
        /// collection.
        /// </summary>
        private async System.Threading.Tasks.Task LoadFAQ()
        {
            State = VisualState.InProgress;

            var faqResponse = await _infoPagesRepository.FAQ(_parameter.Type);

            if (faqResponse.IsSuccess)
            {
                // Clearing before adding means a reload after an earlier success shows the
                // response's entries exactly once instead of appending them again.
                FAQEntries.Clear();
                foreach (var entry in faqResponse.Value.Entries)
                {
                    FAQEntries.Add(entry);
                }

                State = VisualState.Default;
            }
            else
            {
                // Only the title and message come from the translator. ErrorButtonText keeps its
                // initial value.
                var (title, message) = _errorTranslator.Translate(faqResponse.Error);
                ErrorTitle = title;
                ErrorMessage = message;
                State = VisualState.Error;
            }
        }
    }
}
