/*
 * Builds an intermediate menu screen that lists only the info pages whose slugs are passed in
 * through Parameter. It uses the same load, retry and error-state pattern as the FAQ screen. A tap
 * on an item is recorded in analytics and pushed into a subject. NavigateNextCommand exposes that
 * stream as InfoPageViewModel parameters for navigation. On resume, the screen reports a Firebase
 * screen name chosen from the combination of page types it shows.
 */
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages.Models;
using Lanmerio.Common.Logs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

namespace Lanmerio.Common.InfoPages
{
    public class InfoPageIntermediateViewModel : ScreenViewModel
    {
        public class Parameter
        {
            public List<string> InfoTypeSlugs { get; set; }
            public string Title { get; set; }

            /// <summary>
            /// The default constructor gives an empty slug list. With that list, LoadInfoPages
            /// filters out every page and shows an empty list.
            /// </summary>
            public Parameter()
            {
                InfoTypeSlugs = new List<string>();
                Title = "";
            }

            public Parameter(List<string> infoTypeSlugs, string title)
            {
                InfoTypeSlugs = infoTypeSlugs;
                Title = title;
            }

            /// <summary>
            /// Each InfoType is converted with InfoTypeToSlug, so an InfoType without a slug
            /// mapping throws InvalidEnumArgumentException here, while the parameter is still being
            /// built.
            /// </summary>
            public Parameter(List<InfoType> infoTypes, string title)
            {
                InfoTypeSlugs = infoTypes.Select(x=>InfoPagesConverter.InfoTypeToSlug(x)).ToList();
                Title = title;
            }
        }

        /// <summary>
        /// Content is the same value as Default, and Loading is the same value as InProgress, so
        /// either name can be used for the same state.
        /// </summary>
        public enum VisualState
        {
            Default,
            InProgress,
            Error,
            Content = Default,
            Loading = InProgress
        }

        private readonly IInfoPagesRepository _infoPagesRepository;
        private readonly IErrorTranslator _errorTranslator;

        /// <summary>
        /// NavigateNextClick pushes tapped slugs here, and NavigateNextCommand reads them from
        /// here.
        /// </summary>
        private readonly Subject<string> _navigateNext = new Subject<string>();
        private readonly Subject<System.Reactive.Unit> _onRetry = new Subject<System.Reactive.Unit>();
        private InfoPageIntermediateViewModel.Parameter _parameter;

        public ObservableRangeCollection<InfoPageIntermediateModel> InfoTypeModels { get; } = new ObservableRangeCollection<InfoPageIntermediateModel>();

        private string _ScreenTitle;
        private InfoPageIntermediateViewModel.VisualState _State;
        private string _ErrorTitle = "";
        private string _ErrorMessage = "";
        private string _ErrorButtonText = "Повторить";

        public InfoPageIntermediateViewModel(DefaultErrorTranslator defaultErrorTranslator, IInfoPagesRepository infoPagesRepository, InfoPageIntermediateViewModel.Parameter parameter)
        {
            _errorTranslator = defaultErrorTranslator;
            _infoPagesRepository = infoPagesRepository;
            _parameter = parameter;

            // A null, empty or whitespace-only title, for example "  ", falls back to the default
            // title "Информация". Any other value is used as given.
            ScreenTitle = string.IsNullOrEmpty(parameter.Title) || string.IsNullOrWhiteSpace(parameter.Title) ? "Информация" : parameter.Title;

            _onRetry
                .PerformDebouncingTask(_ => LoadInfoPages())
                .Subscribe()
                .AddTo(CloseDisposable);
        }

        public string ScreenTitle
        {
            get => _ScreenTitle;
            private set
            {
                if (string.Equals(_ScreenTitle, value))
                    return;
                _ScreenTitle = value;
                RaisePropertyChanged(nameof(ScreenTitle));
            }
        }

        public InfoPageIntermediateViewModel.VisualState State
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

        public string ErrorTitle
        {
            get => _ErrorTitle;
            private set
            {
                if (string.Equals(_ErrorTitle, value))
                    return;
                _ErrorTitle = value;
                RaisePropertyChanged(nameof(ErrorTitle));
            }
        }

        public string ErrorMessage
        {
            get => _ErrorMessage;
            private set
            {
                if (string.Equals(_ErrorMessage, value))
                    return;
                _ErrorMessage = value;
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }

        public string ErrorButtonText
        {
            get => _ErrorButtonText;
            private set
            {
                if (string.Equals(_ErrorButtonText, value))
                    return;
                _ErrorButtonText = value;
                RaisePropertyChanged(nameof(ErrorButtonText));
            }
        }

        /// <summary>
        /// The getter builds a new Debounce(300) and Select chain on every access, so each
        /// subscriber gets its own pipeline. For example, the slug "payment" arrives as new
        /// InfoPageViewModel.Parameter("payment").
        /// </summary>
        public IObservable<InfoPageViewModel.Parameter> NavigateNextCommand => _navigateNext.Debounce(300).Select(slug => new InfoPageViewModel.Parameter(slug));

        public override async Task Start()
        {
            await base.Start();

            await LoadInfoPages();
        }

        public override async Task OnResumed()
        {
            await base.OnResumed();
            TrackFirebaseScreen();

        }

        public void RetryClick()
        {
            _onRetry.OnNext(System.Reactive.Unit.Default);
        }

        /// <summary>
        /// The click is tracked before the slug enters the debounced stream, so every tap is
        /// counted in analytics whatever the debounce does with it afterwards.
        /// </summary>
        public void NavigateNextClick(string slug)
        {
            TrackClick(slug);
			_navigateNext.OnNext(slug);
        }

        /// <summary>
        /// The method fetches every info page and keeps only those whose Slug is in the parameter
        /// list. The result follows the order of the response, not the order of the slugs. A slug
        /// with no matching page is simply absent from the list.
        /// </summary>
        private async Task LoadInfoPages()
        {
            State = VisualState.InProgress;

            var response = await _infoPagesRepository.InfoPages();

            if (response.IsSuccess)
            {
                // ReplaceRange swaps the whole contents in a single call, so a reload never leaves
                // old and new items mixed.
                InfoTypeModels.ReplaceRange(
                    response.Value
                        .Where(x=>_parameter.InfoTypeSlugs.Contains(x.Slug))
                        .Select(x => new InfoPageIntermediateModel(x)));

                State = VisualState.Default;
            }
            else
            {
                var (title, message) = _errorTranslator.Translate(response.Error);
                ErrorTitle = title;
                ErrorMessage = message;
                State = VisualState.Error;
            }
        }

        /// <summary>
        /// For example, the slugs ["payment", "delivery"] send "info_dostavka_oplata". A list that
        /// matches several combinations sends several screen events, and a list that matches none
        /// sends no event. Unknown slugs become About through SlugToInfoType. The Select is lazy,
        /// so it runs again for each Contains check.
        /// </summary>
        private void TrackFirebaseScreen()
        {
            var infoTypesToRegister =
                _parameter.InfoTypeSlugs.Select(x => InfoPagesConverter.SlugToInfoType(x));

            if (infoTypesToRegister.Contains(InfoType.Payment) &&
                infoTypesToRegister.Contains(InfoType.Delivery))
            {
                AppAnalytics.Firebase.Screen("info_dostavka_oplata");
            }

            if (infoTypesToRegister.Contains(InfoType.Exchange) &&
                infoTypesToRegister.Contains(InfoType.Refund))
            {
                AppAnalytics.Firebase.Screen("info_obmen_vozvrat");
            }

            if (infoTypesToRegister.Contains(InfoType.LanmerioPayAgreement) &&
                infoTypesToRegister.Contains(InfoType.PersonalDataProcessingPolicy) &&
                infoTypesToRegister.Contains(InfoType.PrivacyPolicy))
            {
                AppAnalytics.Firebase.Screen("info_documents");
            }

        }

        /// <summary>
        /// The raw slug is reported as the button identifier, with "info_page" as the context.
        /// </summary>
        private static void TrackClick(string slug)
        {
            AppAnalytics.Firebase.ButtonClick("info_page", slug);
        }
    }
}
