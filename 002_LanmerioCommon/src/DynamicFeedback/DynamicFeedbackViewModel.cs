/*
 * Drives a dynamic feedback form whose fields come from the server rather than being fixed in the
 * layout. Start first checks that feedback is active, then follows one of two paths: a
 * category-and-topic picker whose chosen topic supplies the fields, or a fixed service identifier
 * whose fields load at once. List fields are filled from channel or city data, and some contact
 * fields are prefilled from the user profile. On send, ValidateFields gates the request, attached
 * photos are uploaded, and every field is flattened into a dynamic key/value object for the
 * service. State, SelectedCityName and the cached cities, shops and channels are shared across
 * these steps, so a city must be chosen before the shop list narrows.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using static Lanmerio.Common.Analytics.AppAnalytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Controls.ListPicker;
using Lanmerio.Common.DynamicFeedback.Dto;
using Lanmerio.Common.DynamicFeedback.Responses;
using Lanmerio.Common.DynamicFeedback.Services;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.Logs;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Environment = Lanmerio.Common.Networking.Environment;

namespace Lanmerio.Common.DynamicFeedback
{
    /// <summary>
    /// Screen view model behind the feedback form, its success screen and its error screen; the
    /// view switches between them through State.
    /// </summary>
    public class DynamicFeedbackViewModel : ScreenViewModel
    {
        /// <summary>
        /// Normal and Loading are aliases with the same underlying values as Default and
        /// InProgress, so switching State between an alias and its twin raises no change
        /// notification.
        /// </summary>
        public enum VisualState
        {
            Default,
            InProgress,
            Error,
            Success,
            Normal = Default,
            Loading = InProgress
        }

        /// <summary>
        /// The {0} slot gets either an empty string or a newline followed by the server's error
        /// message, built in SendLogs.
        /// </summary>
        private const string ErrorLogsMessage = "Не удалось отправить логи, повторите попытку{0}";

        private readonly Parameter _parameter;
        /// <summary>
        /// Stays empty until StartForNotAuthorizedUserOrSocialStatusCase fills it;
        /// CreateRespondObjectToSend then matches topics against it when the form has no topic or
        /// category picker.
        /// </summary>
        private string _serviceSrmIdForNotAuthFeedback = string.Empty;
        /// <summary>
        /// Неизменяемый параметр
        /// </summary>
        private const string ShopsEnglishName = "siteCRMId";
        /// <summary>
        /// Неизменяемый параметр
        /// </summary>
        private const string CitiesEnglishName = "LkpTown";
        /// <summary>
        /// неизменяемый параметр
        /// </summary>
        private const string ChannelsEnglishName = "PreferredCommunicationMethod";
        /// <summary>
        /// Send taps are pushed here and drained by the debounced OnSend subscription set up in the
        /// constructor.
        /// </summary>
        private readonly Subject<Unit> _onSend = new Subject<Unit>();
        public UICommand SendLogsCommand { get; private set; } = new UICommand();

        private readonly DynamicFeedbackService _dynamicFeedbackService;
        private readonly IEnvironmentManager _environmentManager;
        private readonly ILogService _logService;
        private readonly IUserContext _userContext;
        private readonly IInfoMessageService _infoMessageService;
        /// <summary>
        /// Filled by AddItemsToSelectorField from the cities response; GetItemList reads it to
        /// narrow the shop picker to the selected city.
        /// </summary>
        private readonly List<City> _cities = new List<City>();
        /// <summary>
        /// Every shop of every city in a flat list; AddDataFromFieldsToDictionary looks up a shop's
        /// CRM id in it by its label.
        /// </summary>
        private readonly List<Shop> _shops = new List<Shop>();
        private List<FeedbackTopicDto> _topics;
        private List<FeedbackTopicDto> Topics
        {
            get => _topics;
            set
            {
                if (Equals(_topics, value)) return;
                _topics = value;
                RaisePropertyChanged(nameof(Topics));
            }
        }

        private List<FeedbackCategoryDto> _categories;
        /// <summary>
        /// Kept so a channel's display name picked in the form can be turned back into its code
        /// when sending.
        /// </summary>
        private List<PreferredCommunicationMethod> _communicationMethods = new List<PreferredCommunicationMethod>();
        private readonly Subject<(FieldItemViewModel fieldItemViewModel, ListPickerViewModel.Parameter parameter)> _openListPicker = new Subject<(FieldItemViewModel, ListPickerViewModel.Parameter)>();
        private VisualState _state = VisualState.InProgress;

        public DynamicFeedbackViewModel(Parameter parameter,
            DynamicFeedbackService dynamicFeedbackService,
            IEnvironmentManager environmentManager,
            ILogService logService,
            IUserContext userContext,
            IInfoMessageService infoMessageService)
        {
            _parameter = parameter;
            _dynamicFeedbackService = dynamicFeedbackService;
            _environmentManager = environmentManager;
            _logService = logService;
            _userContext = userContext;
            _infoMessageService = infoMessageService;

            // Both subscriptions are added to CloseDisposable so they are released when the screen
            // closes.
            _onSend.PerformDebouncingTask(OnSend).Subscribe().AddTo(CloseDisposable);
            SendLogsCommand.PerformDebouncingTask(SendLogs).Subscribe().AddTo(CloseDisposable);

            // The chatbot entry point shows the form without the tab bar.
            TabBarVisible = !ForCaseChatbot;

            // On the success screen, forms with a topic picker return to where the user came from,
            // while the plain form tracks an event and opens authorization.
            ContinueSuccessCommand.Subscribe(_ => 
            {
                if (WithTopicAndCategory)
                {
                    OnContinueButtonClicked();
                }
                else
                {
                    AppMetrica.TrackEvent("helpFormSuccessScreenButtonGreat");
                    OpenAuthCommand.Trigger();
                }
            }).AddTo(CloseDisposable);
        }

        public string InfoViewTitle => "Данные о товаре";

        public string InfoViewMessage => "Мы ответственно подходим к качеству товара. Пожалуйста, укажите информацию ниже при описании обращения, если у Вас есть замечания по\u00A0качеству наших продуктов.\nНе знаете, где найти эту информацию? Переходите сюда, мы все расскажем!";

        public string InfoViewGreenMessage => "сюда";

        public string Title => "Обратная связь";

        public string ErrorText => "Извините, сейчас сервис временно недоступен. Мы уже работаем над исправлением. Позвоните нам по номеру 8 800 000-00-00";
        public string ErrorMessage = "Извините, сейчас сервис временно недоступен. Мы уже работаем над исправлением. Позвоните нам по номеру 8 800 000-00-00";
        public string WarningViewMessage => "Убедитесь, что ваша контактная информация верна.";
        public string ExcellentText => "Отлично!";
        public string ContinueText
        {
            get
            {
                // ForCase is nullable; null and any other case fall to the default label.
                switch (_parameter.ForCase)
                {
                    case ForCase.PriceChecker: return "Вернуться в сканер";
                    case ForCase.Chatbot: return "Вернуться в чат";
                    default: return "Продолжить покупки";
                }
            }
        }

        public string GoToProfileText => "Перейти в профиль";
        public bool IsAuthorized => _userContext.Authorized;

        /// <summary>
        /// The picker parameter is created for each tap and carries the item list returned by
        /// GetItemList.
        /// </summary>
        public IObservable<(FieldItemViewModel fieldItemViewModel, ListPickerViewModel.Parameter parameter)> OpenListPickerCommand => _openListPicker.Debounce();

        /// <summary>
        /// Выбран параметр в одном из полей с выбором из списка
        /// </summary>
        public void OnListPickerClicked(FieldItemViewModel fieldItemViewModel)
        {
            // For the shop field this list is narrowed to the selected city; other fields get
            // their preloaded list.
            var itemListForPicker = GetItemList(fieldItemViewModel);
            _openListPicker.OnNext((fieldItemViewModel, new ListPickerViewModel.Parameter(itemListForPicker)));
        }

        public bool IsFieldEnabled(string selectedCityName, FieldItemViewModel fieldItemViewModel)
        {
            // The shop field stays disabled until a city name is set; every other field is always
            // enabled.
            if (fieldItemViewModel.EnglishName == ShopsEnglishName && string.IsNullOrEmpty(selectedCityName)) return false;
            return true;
        }

        public VisualState State
        {
            get => _state;
            private set
            {
                if (_state == value) return;
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        public UICommand GoToProfileCommand { get; } = new UICommand();
        public UICommand ContinueShoppingCommand { get; } = new UICommand();
        public UICommand GoBackToPriceCheckerCommand { get; } = new UICommand();
        public UICommand GoBackToChatCommand { get; } = new UICommand();
        public UICommand ContinueSuccessCommand { get; } = new UICommand();
        public UICommand OpenAuthCommand { get; } = new UICommand();
        public void GoToProfile() => GoToProfileCommand.Trigger();
        public void OnContinueButtonClicked()
        {
            if(ForCaseChatbot) GoBackToChatCommand.Trigger();
            else if (ForCasePriceChecker) GoBackToPriceCheckerCommand.Trigger();
            else ContinueShoppingCommand.Trigger();
        }
        

        /// <summary>
        /// The header with a back button is hidden only for the SocialStatus case without topic and
        /// category.
        /// </summary>
        public bool NeedShowHeaderWithBackButton => !(_parameter.CurrentState == FeedbackState.WithoutTopicAndCategory && _parameter.ForCase == ForCase.SocialStatus)
            || _parameter.ForCase == ForCase.PriceChecker;

        public bool WithTopicAndCategory => _parameter.CurrentState == FeedbackState.WithTopicAndCategory;
        
        public bool ForCasePriceChecker => _parameter.ForCase == ForCase.PriceChecker;

        public bool ForCaseChatbot => _parameter.ForCase == ForCase.Chatbot;

        public bool ProfileButtonVisibility => !ForCaseChatbot && !ForCasePriceChecker;

        private bool _isUserAgreed;
        public bool IsUserAgreed
        {
            get => _isUserAgreed;
            set
            {
                if (_isUserAgreed == value) return;
                _isUserAgreed = value;
                RaisePropertyChanged(nameof(IsUserAgreed));
            }
        }

        //При нажатии на кнопку отправить, если есть незаполненные поля, фокусируемся на самом верхнем из них.
        // После попытки еще раз отправить, метод каждый раз(при каждом нажатии) вызывается с каждым еще не заполненным полем(т.е. каждое нажатие на кнопку отправить -> несколько раз выполняется метод) 
        private bool _wasFocusedOnFirstFieldWithError;
        public bool WasFocusedOnFirstFieldWithError
        {
            get => _wasFocusedOnFirstFieldWithError;
            private set
            {
                if (_wasFocusedOnFirstFieldWithError == value) return;
                _wasFocusedOnFirstFieldWithError = value;
                RaisePropertyChanged(nameof(WasFocusedOnFirstFieldWithError));
            }
        }

        /// <summary>
        /// Derived from MediaFiles, so every place that changes the collection also raises
        /// HasMediaFiles.
        /// </summary>
        public bool HasMediaFiles => MediaFiles.Count > 0;

        private string _greetingsString = string.Empty;
        public string GreetingsString
        {
            get => _greetingsString;
            private set
            {
                if (string.Equals(_greetingsString, value, StringComparison.Ordinal)) return;
                _greetingsString = value;
                RaisePropertyChanged(nameof(GreetingsString));
            }
        }
        
        /// <summary>
        /// Rebuilt on each read; SuccessFeedbackNumber's setter raises this name so the bound title
        /// follows the number.
        /// </summary>
        public string SuccessFeedbackTitle => "Мы получили ваше обращение " + SuccessFeedbackNumber;
        
        private string _successFeedbackDescription = "";
        public string SuccessFeedbackDescription
        {
            get => _successFeedbackDescription;
            private set
            {
                if (string.Equals(_successFeedbackDescription, value, StringComparison.Ordinal)) return;
                _successFeedbackDescription = value;
                RaisePropertyChanged(nameof(SuccessFeedbackDescription));
            }
        }

        private string _successFeedbackNumber;
        /// <summary>
        /// Private because only the title shows it; it is set once a send succeeds.
        /// </summary>
        private string SuccessFeedbackNumber
        {
            get => _successFeedbackNumber;
            set
            {
                if (string.Equals(_successFeedbackNumber, value, StringComparison.Ordinal)) return;
                _successFeedbackNumber = value;
                RaisePropertyChanged(nameof(SuccessFeedbackTitle));
                RaisePropertyChanged(nameof(SuccessFeedbackNumber));
            }
        }

        /// <summary>
        /// Управляемый параметр
        /// </summary>
        public FieldItemViewModel CategoryItemViewModel { get; } = new FieldItemViewModel(FieldType.ListSelection, new FeedbackFieldDto { Name = "Категория обращения*", NameFos = "Категория обращения*" });
        
        /// <summary>
        /// Управляемый параметр
        /// </summary>
        public FieldItemViewModel TopicItemViewModel { get; } = new FieldItemViewModel(FieldType.ListSelection, new FeedbackFieldDto { Name = "Тема обращения*", NameFos = "Тема обращения*" });

        private FeedbackCategoryDto? _selectedCategory;
        public FeedbackCategoryDto? SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                if (Equals(_selectedCategory, value)) return;
                _selectedCategory = value;
                // CategorySelected is computed from this value, so it is notified together with
                // it.
                RaisePropertyChanged(nameof(CategorySelected));
                RaisePropertyChanged(nameof(SelectedCategory));
            }
        }

        public bool CategorySelected => SelectedCategory is not null;

        private FeedbackTopicDto? _selectedTopic;

        public FeedbackTopicDto? SelectedTopic
        {
            get => _selectedTopic;
            set
            {
                if (Equals(_selectedTopic, value)) return;
                _selectedTopic = value;
                RaisePropertyChanged(nameof(SelectedTopic));
            } 
        }

        private string? _selectedCityName;
        public string? SelectedCityName
        {
            get => _selectedCityName;
            set
            {
                if (string.Equals(_selectedCityName, value, StringComparison.Ordinal)) return;
                _selectedCityName = value;
                RaisePropertyChanged(nameof(SelectedCityName));
            }
        }

        /// <summary>
        /// The collection starts with one Header item at Position -1, ahead of any server fields;
        /// OnCategorySelected clears it together with the rest.
        /// </summary>
        private ObservableRangeCollection<FieldItemViewModel> _fieldViewModels = new ObservableRangeCollection<FieldItemViewModel> { new FieldItemViewModel(FieldType.Header, new FeedbackFieldDto { Binding = false, Display = true, Position = -1 }) };
        public ObservableRangeCollection<FieldItemViewModel> FieldViewModels
        {
            get => _fieldViewModels;
            set
            {
                if (Equals(_fieldViewModels, value)) return;
                _fieldViewModels = value;
                RaisePropertyChanged(nameof(FieldViewModels));
            }
        }

        private ObservableRangeCollection<MediaFile> _mediaFile = new ObservableRangeCollection<MediaFile>();
        public ObservableRangeCollection<MediaFile> MediaFiles
        {
            get => _mediaFile;
            set
            {
                if (Equals(_mediaFile, value)) return;
                _mediaFile = value;
                RaisePropertyChanged(nameof(HasMediaFiles));
                RaisePropertyChanged(nameof(MediaFiles));
            }
        }

        /// <summary>
        /// A new LinkedText is built on every read; the picker form shows the privacy policy text
        /// and the plain form shows the personal data text.
        /// </summary>
        public LinkedText AcceptanceText => WithTopicAndCategory ? PrivacyPolicyLinkedText : PersonalDataProcessingPolicyLinkedText;

        private readonly Subject<InfoPageViewModel.Parameter> _onShowInfoPage = new Subject<InfoPageViewModel.Parameter>();
        public IObservable<InfoPageViewModel.Parameter> OpenInfoPageCommand => _onShowInfoPage.Debounce();

        public string DatePlaceholder = "ДД.ММ.ГГ";
        public string DateTimePlaceholder = "ДД.ММ.ГГ, ЧЧ:ММ";

        private LinkedText PrivacyPolicyLinkedText => new LinkedText("Я принимаю условия Политики конфиденциальности и даю согласие на обработку персональных данных", "Политики конфиденциальности", ShowPrivacyPolicy);
        private void ShowPrivacyPolicy() => _onShowInfoPage.OnNext(new InfoPageViewModel.Parameter(InfoType.PrivacyPolicy));

        private LinkedText PersonalDataProcessingPolicyLinkedText => new LinkedText("Согласен с обработкой персональных данных", "обработкой персональных данных", ShowPersonalDataProcessingPolicy);
        private void ShowPersonalDataProcessingPolicy() => _onShowInfoPage.OnNext(new InfoPageViewModel.Parameter(InfoType.PersonalDataProcessingPolicy));

        public void OnRemoveMediaFile(MediaFile mediaFile)
        {
            // Both names are raised because Remove on the collection alone does not signal the
            // derived HasMediaFiles.
            MediaFiles.Remove(mediaFile);
            RaisePropertyChanged(nameof(MediaFiles));
            RaisePropertyChanged(nameof(HasMediaFiles));
        }

        public void OnRemoveMediaFilesClicked()
        {
            MediaFiles.Clear();
            RaisePropertyChanged(nameof(MediaFiles));
            RaisePropertyChanged(nameof(HasMediaFiles));
        }

        public void OnFirstFieldWithErrorFocused() => WasFocusedOnFirstFieldWithError = true;
        
        /// <summary>
        /// If the active check fails the screen goes straight to Error and no categories or fields
        /// are requested.
        /// </summary>
        public override async Task Start()
        {
            await base.Start();
            var isActiveResult = await _dynamicFeedbackService.IsFeedbackActive();
            if (isActiveResult.IsFailure) 
            {
                State = VisualState.Error;
                return;
            }
            // SocialStatus, PriceChecker and every form without a topic picker take the
            // fixed-service path; only the remaining picker cases load categories alone and wait
            // for the user's choice.
            if (!WithTopicAndCategory || _parameter.ForCase == ForCase.SocialStatus) await StartForNotAuthorizedUserOrSocialStatusCase();
            else if (_parameter.ForCase == ForCase.PriceChecker) await StartForNotAuthorizedUserOrSocialStatusCase();
            else await StartForOtherCases();
        }
        
        public override async Task OnResumed()
        {
            await base.OnResumed();
            // Runs on every resume, so both events are tracked each time the screen comes back
            // into view.
            AppMetrica.OpenLoyaltyFeedback();
            AppMetrica.TrackEvent("helpFormScreenView");
        }
       
        /// <summary>
        /// Returns an empty list when categories have not loaded, for example after a failed
        /// request.
        /// </summary>
        public List<ListPickerItemViewModel> GetItemsForCategories() => _categories?.Select(category => new ListPickerItemViewModel(category.CaseCategoryName, false)).ToList()
            ?? new List<ListPickerItemViewModel>();

        public void OnCategorySelected(ListPickerItemViewModel listResult)
        {
            // The category is matched by its display name, and the first one with that name wins;
            // an unknown name leaves SelectedCategory null. Topic, city and fields all depend on
            // the category, so they are reset here.
            SelectedCategory = _categories?.FirstOrDefault(category => category.CaseCategoryName == listResult.Text);
            SelectedTopic = null;
            SelectedCityName = null;
            FieldViewModels.Clear();
        }

        public List<ListPickerItemViewModel> GetItemsForTopics() => SelectedCategory?.Topics?.Select(topic => new ListPickerItemViewModel(topic?.CaseTopicName ?? "", false)).ToList() 
            ?? new List<ListPickerItemViewModel>();

        public async Task OnTopicSelected(ListPickerItemViewModel listResult)
        {
            // Picking the topic that is already selected changes nothing and keeps whatever the
            // user has typed.
            if (listResult.Text == SelectedTopic?.CaseTopicName) return;
            var fieldsDto = SelectedCategory?.Topics?.FirstOrDefault(topic => topic.CaseTopicName == listResult.Text)?.Fields;
            // An unknown topic, or a topic with null Fields, leaves the current selection and
            // fields untouched.
            if (fieldsDto is null) return;
            SelectedTopic = SelectedCategory?.Topics?.FirstOrDefault(topic => topic.CaseTopicName == listResult.Text);
            var fields = fieldsDto.Select(ToFieldViewModel);
            // Fields are sorted by their server Position; LINQ OrderBy is stable, so equal
            // positions keep the server order.
            var fieldViewModels = fields.OrderBy(x => x.Position).ToList();
            var itemsForListFeedbackFields = fieldViewModels.Where(field => field.FieldType == FieldType.ListSelection);
            // List fields are filled one at a time; each call switches State to InProgress and
            // back to Default.
            foreach (var feedbackField in itemsForListFeedbackFields) await AddItemsToSelectorField(feedbackField);

            // Profile data prefills name, phone, email and account id, and contactSource gets a
            // fixed label.
            AutofillFields(fieldViewModels, new[] {"GivenName", "MobilePhone", "Email", "contactSource", "contactCMDId"});
            // Adds the Warning row before GivenName and the Info row with the topic's hint before
            // productName, when those fields exist.
            AddTextOverProductNameFieldIfNotNull(fieldViewModels, SelectedTopic?.ServiceQualityHint);
            SelectedCityName = null;
            // The send button gets Position int.MaxValue and is appended last, so it comes after
            // every field.
            fieldViewModels.Add(new FieldItemViewModel(FieldType.SendButton, new FeedbackFieldDto { Binding = false, Display = true, Position = int.MaxValue }));
            // The new list replaces what the collection held before, including the initial Header
            // item.
            FieldViewModels.ReplaceRange(fieldViewModels);
            // Shows the loading state for half a second before the new form becomes usable.
            State = VisualState.InProgress;
            await Task.Delay(500);
            State = VisualState.Default;
        }
        private void AutofillFields(List<FieldItemViewModel> fieldItemViewModels, string[] fieldNamesToAutofill)
        {
            foreach (var fieldName in fieldNamesToAutofill)
            {
                // Names outside the switch give an empty string, so an unexpected name would clear
                // its field's text.
                var textToAutofill = fieldName switch
                {
                    "GivenName" => _userContext.Profile.FirstName,
                    "MobilePhone" => _userContext.Profile.Phone,
                    "Email" => _userContext.Profile.Email,
                    "contactSource" => "ФОС МП",
                    "contactCMDId" => _userContext.Profile.ClientAccountId,
                    _ => string.Empty
                };
                var fieldToAutofill = fieldItemViewModels.FirstOrDefault(x => x.EnglishName == fieldName);
                // Only the first field with a given EnglishName is filled, and null profile values
                // become an empty string.
                if (fieldToAutofill is not null) fieldToAutofill.Text = textToAutofill ?? string.Empty;
            }
        }

        public List<ListPickerItemViewModel> GetItemList(FieldItemViewModel fieldItemViewModel)
        {
            // Only the shop field is computed on demand; every other list field returns the items
            // set by AddItemsToSelectorField.
            if (fieldItemViewModel.EnglishName != ShopsEnglishName) return fieldItemViewModel.ListPickerItemViewModels;
            var selectedCity = _cities.FirstOrDefault(x => x.LkpTown == SelectedCityName);
            // With no matching city, or a city without shops, the full list of every city's shops
            // is returned instead.
            if (selectedCity?.Shops == null) return fieldItemViewModel.ListPickerItemViewModels;
            return selectedCity.Shops.Select(shop =>
            {
                var shopName = shop.SiteLabel ?? "";
                // The shop whose label equals the field's current text is shown as selected in the
                // picker.
                var isSelected = shopName == fieldItemViewModel.Text;
                return new ListPickerItemViewModel(shopName, isSelected);
            }).ToList();
        }

        public void OnListItemInFieldItemSelected(FieldItemViewModel fieldItemViewModel, ListPickerItemViewModel selectedListPickerItemViewModel)
        {
            fieldItemViewModel.OnListItemSelected(selectedListPickerItemViewModel);
            // Only a change to the city field goes past this point.
            if (fieldItemViewModel.EnglishName != CitiesEnglishName) return;
            SelectedCityName = fieldItemViewModel.Text;
            var fieldShops = FieldViewModels.FirstOrDefault(x => x.EnglishName == ShopsEnglishName);
            // Clearing the shop text after a city change stops a shop from the previous city from
            // being kept.
            if (fieldShops != null) fieldShops.Text = string.Empty;
        } 

        public async Task UploadImage()
        {
            AppMetrica.TrackEvent("helpFormScreenButtonFileAttach");
            // StorageRead is asked for first, and Media only when StorageRead was denied; any
            // other non-granted status ends the call silently.
            var status = await PermissionExtensions.CheckOrRequestAsync<Permissions.StorageRead>();
            if (status == PermissionStatus.Denied) status = await PermissionExtensions.CheckOrRequestAsync<Permissions.Media>();
            if (status != PermissionStatus.Granted) return;
            await CrossMedia.Current.Initialize();
            // A device that cannot pick photos shows the error screen.
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                State = VisualState.Error;
                return;
            }
            State = VisualState.InProgress;  
            // The loading state covers the whole time the system picker is open.
            MediaFile mediaFile = await CrossMedia.Current.PickPhotoAsync();
            State = VisualState.Default;
            // A cancelled pick returns null and leaves MediaFiles unchanged.
            if (mediaFile is null) return;
            MediaFiles.Add(mediaFile);
            if (MediaFiles.IsNullOrEmpty())
            {
                State = VisualState.Error;
                return;
            }
            RaisePropertyChanged(nameof(MediaFiles));
            RaisePropertyChanged(nameof(HasMediaFiles));
        }
        
        public void OnSendClicked()
        {
            // The tap is tracked even when the debounced handler skips it.
            _onSend.OnNext(Unit.Default);
            AppMetrica.TrackEvent("helpFormScreenButtonSubmit");
        }

        /// <summary>
        /// Runs through the debounced subscription from the constructor, never directly from the
        /// view.
        /// </summary>
        private async Task OnSend()
        {
            // A form that fails validation keeps its current State and only shows field errors.
            if (!ValidateFields()) return;
            State = VisualState.InProgress;
            var respondObject = await CreateRespondObjectToSend();
            var sendFeedbackResult = await _dynamicFeedbackService.Respond(respondObject);
            if (sendFeedbackResult.IsFailure) 
            {
                State = VisualState.Error;
            }
            if (sendFeedbackResult.IsSuccess)
            {
                AppMetrica.TrackEvent("helpFormScreenNieventSuccess");
                // Logs are sent only for the online store category together with the site/app
                // error topic, after the feedback itself has been accepted.
                if (SelectedCategory?.CaseCategoryName == "Онлайн-магазин") 
                {
                    if (SelectedTopic?.CaseTopicName == "Ошибка на сайте/в приложении") 
                    {
                        SendLogsCommand.Trigger();
                    }
                }
                
                SuccessFeedbackNumber = sendFeedbackResult.Value.CaseNumber;
                // When the server sends no informer text, a built-in two-sentence reply is shown
                // instead.
                SuccessFeedbackDescription = sendFeedbackResult.Value.InformerText 
                    ?? "Вернемся с ответом в течение 24 часов.<br /> Хорошего дня!";
                State = VisualState.Success;
                AppMetrica.TrackEvent("helpFormSuccessScreenView");
            }
            else
            {
                
                // The error's type name and message are sent to analytics as one errorId string.
                AppMetrica.TrackEvent("helpFormScreenNieventError", ("errorId",  $"{sendFeedbackResult.Error.GetType().Name}: {sendFeedbackResult.Error?.Message ?? string.Empty}"));
            }
        }

        /// <summary>
        /// Only returns to the form; the user must press send again to resend.
        /// </summary>
        public void OnRetryClicked() => State = VisualState.Default;

        private async Task SendLogs()
        {
            var sendLogsResponse = await _logService.SendLogs();
            if (sendLogsResponse.IsFailure)
            {
                // The server message is appended only when it is neither null nor empty, so an
                // error without a message shows just the base text.
                var errorText = sendLogsResponse.Error?.Message is not null && sendLogsResponse.Error?.Message != string.Empty ? $"\nОтвет: {sendLogsResponse.Error?.Message}" : string.Empty;
                _infoMessageService.ShowSnackbar(string.Format(ErrorLogsMessage, errorText), SnackbarImage.Error);
            }
            else
            {
                _infoMessageService.ShowSnackbar("Логи успешно отправлены", SnackbarImage.Success);
            }
        }

        /// <summary>
        /// Picker path: the form stays empty until the user picks a category and a topic.
        /// </summary>
        private async Task StartForOtherCases()
        {
            var categories = await _dynamicFeedbackService.GetCategories();
            if (categories.IsSuccess)
            {
                _categories = categories.Value.Categories;
                GreetingsString = categories.Value.ServiceWelcomeText ?? "";
                // SelectedCategory is normally still null at this point, so Topics usually ends up
                // null.
                Topics = SelectedCategory?.Topics;
                State = VisualState.Default;
            }
            else State = VisualState.Error;
        }
        
        /// <summary>
        /// Неавторизованный получить и авторизованный пользователь в случае "Ценник" ТЕ один и тот же ForCase.PriceChecker вытягивает с сервера один и тот же список категорий, тем и тем. 
        /// </summary>
        private async Task StartForNotAuthorizedUserOrSocialStatusCase()
        {
            // A failed category request here does not stop the form: _categories stays null and
            // the fields are still loaded. CreateRespondObjectToSend then finds no topic and sends
            // topic_id -1.
            var categories = await _dynamicFeedbackService.GetCategories();
            if (categories.IsSuccess)
            {
                _categories = categories.Value.Categories;
                GreetingsString = categories.Value.ServiceWelcomeText ?? "";
            }
            // PriceChecker and SocialStatus each use their own fixed identifier; every other case
            // uses one identifier on the Dev environment and another everywhere else.
            _serviceSrmIdForNotAuthFeedback = _parameter.ForCase == ForCase.PriceChecker ? "48b3427f-0077-45cc-81a4-aaf9ddf74c05" : _parameter.ForCase == ForCase.SocialStatus ? "f15d0c36-65bf-4f81-839a-f6051c3e9489" : _environmentManager.CurrentEnvironment == Environment.Dev ? "d5be5b5f-2c0d-47c5-a312-d33a0656c49c" : "772c2efe-da54-42ba-9022-fa46f2462fc4";
            var feedbackFieldsResult = await _dynamicFeedbackService.GetFields(_serviceSrmIdForNotAuthFeedback);

            if (feedbackFieldsResult.IsSuccess)
            {
                var feedbackFields = feedbackFieldsResult.Value.Fields;
                // Hidden fields are dropped before sorting by Position; a null Fields list gives
                // null and skips the block below.
                var fields = feedbackFields?.Where(x => x.Display).OrderBy(@field => @field.Position).Select(ToFieldViewModel).ToList();
                var fieldViewModels = fields;
                if (fieldViewModels is not null)
                {
                    var itemsForListFeedbackFields = fieldViewModels.Where(field => field.FieldType == FieldType.ListSelection);
                    foreach (var feedbackField in itemsForListFeedbackFields) await AddItemsToSelectorField(feedbackField);
                    // Only SocialStatus prefills profile data; the other cases on this path fill
                    // just contactSource.
                    AutofillFields(fieldViewModels, _parameter.ForCase == ForCase.SocialStatus ? new[] {"GivenName", "MobilePhone", "Email", "contactSource", "contactCMDId"} : new[] {"contactSource"});
                    AddTextOverProductNameFieldIfNotNull(fieldViewModels, feedbackFieldsResult.Value.ServiceQualityHint);
                    fieldViewModels.Add(new FieldItemViewModel(FieldType.SendButton, new FeedbackFieldDto { Binding = false, Display = true, Position = int.MaxValue }));
                    // AddRange keeps the initial Header item in front of the loaded fields.
                    FieldViewModels.AddRange(fieldViewModels);
                    State = VisualState.InProgress;
                    await Task.Delay(500);
                    State = VisualState.Default;
                }
                // For PriceChecker the category and topic are chosen in code. OnCategorySelected
                // clears the collection and OnTopicSelected then rebuilds it from the topic's
                // fields. If either name is missing from the loaded categories, the form is left
                // empty.
                if (_parameter.ForCase == ForCase.PriceChecker)
                {
                    OnCategorySelected(new ListPickerItemViewModel("Розничный магазин", true));
                    await OnTopicSelected(new ListPickerItemViewModel("Вопросы по чеку/ценнику", true));
                    // The picker texts are set afterwards so both pickers display the preset
                    // choice.
                    CategoryItemViewModel.Text = "Розничный магазин";
                    TopicItemViewModel.Text = "Вопросы по чеку/ценнику";
                }
            }
            else
            {
                State = VisualState.Error;
            }
        }

        private bool ValidateFields()
        {
            // The focus flag and all previous errors are reset so that each send attempt reports
            // only its current problems.
            WasFocusedOnFirstFieldWithError = false;
            foreach (var fieldViewModel in FieldViewModels) fieldViewModel.RemoveError();
            // A form with no items at all counts as valid.
            if (FieldViewModels.Count == 0) return true;
            // && binds tighter than ||. This reads as: a required (Binding) displayed non-Header,
            // non-SendButton, non-File field is empty; or a required displayed File field has no
            // media attached; or a Date holds 1 to 5 characters; or a
            // DateTime holds 1 to 9 characters; or an email or phone mask fails its check. An
            // empty Date or DateTime passes unless it is Binding and displayed.
            var anyNeedRequiredField = FieldViewModels.Any(x => x.FieldType != FieldType.Header &&
                                                                x.FieldType != FieldType.SendButton &&
                                                                x.FieldType != FieldType.File &&
                                                                x.Display &&
                                                                x.Binding && string.IsNullOrEmpty(x.Text)
                                                                || x.FieldType == FieldType.File && x.Binding && x.Display && MediaFiles.Count == 0
                                                                || x.FieldType == FieldType.Date && (x.Text.Length > 0 &&
                                                                    x.Text.Length < 6)
                                                                || x.FieldType == FieldType.DateTime && (x.Text.Length > 0 &&
                                                                    x.Text.Length < 10)
                                                                || x.HasEmailMask && !x.IsEmailValid || x.HasPhoneMask && !x.IsPhoneValid);
            // When nothing fails, no error is shown and no notification is raised.
            if (!anyNeedRequiredField) return true;
            foreach (var fieldViewModel in FieldViewModels)
            {
                // Cases are tried in order and each field gets one error at most. An invalid email
                // wins over everything else, so an empty required email field shows the email
                // error rather than the required one.
                switch (fieldViewModel)
                {
                    case { HasEmailMask: true, IsEmailValid: false }:
                        fieldViewModel.ShowEmailError();
                        break;
                    case { HasPhoneMask: true, IsPhoneValid: false }:
                        fieldViewModel.ShowNotFillError();
                        break;
                    case { FieldType: FieldType.Date } when fieldViewModel.Text.Length > 0 && fieldViewModel.Text.Length < 6:
                    case { FieldType: FieldType.DateTime } when fieldViewModel.Text.Length > 0 && fieldViewModel.Text.Length < 10:
                        fieldViewModel.ShowNotFillError();
                        break;
                    default:
                        // Apart from the mask and date checks above, only fields marked Binding
                        // can fail.
                        if (fieldViewModel is not { Binding: true }) continue;
                        if (fieldViewModel.Display && fieldViewModel.FieldType == FieldType.File && MediaFiles.Count == 0 || fieldViewModel.Display && fieldViewModel.FieldType != FieldType.File && string.IsNullOrEmpty(fieldViewModel.Text))
                            fieldViewModel.ShowRequiredError();
                        break;
                }
            }

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // First is safe here because the count was checked above.
                FieldViewModels.ForceNotifyItemChanged(FieldViewModels.First());
            }

            return false;
        }

        private async Task<object> CreateRespondObjectToSend()
        {
            // The ExpandoObject is filled through its dictionary view so that keys taken from
            // server field names can be added at run time. IDictionary.Add throws when a key
            // already exists.
            dynamic respondObject = new ExpandoObject();
            var respondDictionary = (IDictionary<string, object>)respondObject;
            // Stays -1 when no topic matches.
            long respondTopicId = -1;

            if (WithTopicAndCategory) respondTopicId = SelectedTopic?.Id ?? -1;
            else
            {
                // Without a picker, every topic of every category is scanned for a ServiceCrmId
                // equal to the fixed service identifier; the loop overwrites on each match, so the
                // last matching topic wins.
                foreach (var topic in from category in _categories ?? new List<FeedbackCategoryDto>() from topic in category.Topics ?? new List<FeedbackTopicDto>() where topic.ServiceCrmId.ToString() == _serviceSrmIdForNotAuthFeedback select topic)
                {
                    respondTopicId = topic.Id;
                }
            }

            // Keys go in this order: topic, consent flag, uploaded files, then form fields.
            respondDictionary.Add("topic_id", respondTopicId);
            respondDictionary.Add("KmkIsPresonalData", IsUserAgreed);
            await AddMediaFilesToRespondDictionary(respondDictionary);
            AddDataFromFieldsToDictionary(respondDictionary);
            return respondObject;
        }

        private async Task AddMediaFilesToRespondDictionary(IDictionary<string, object> respondDictionary)
        {
            // If the upload fails, caseFiles is left out and the feedback is still sent without
            // attachments.
            if (MediaFiles.Count > 0)
            {
                var fileUploadResult = await _dynamicFeedbackService.UploadFiles(MediaFiles.ToList());
                if (fileUploadResult.IsSuccess)
                {
                    // Each uploaded file becomes a url/name pair, and null parts become empty
                    // strings.
                    var uploadedFilesList = fileUploadResult.Value.Select(file => new Dictionary<string, object>
                    {
                        { "url", file.Url ?? "" },
                        { "name", file.Name ?? "" }
                    }).ToList();

                    respondDictionary.Add("caseFiles", uploadedFilesList);
                }
            } 
        }

        private void AddDataFromFieldsToDictionary(IDictionary<string, object> respondDictionary)
        {
            // The plain form always sends contactSource; it is added here only when no field
            // supplies it, which also avoids a duplicate key.
            if (!WithTopicAndCategory && FieldViewModels.All(x => x.EnglishName != "contactSource")) respondDictionary.Add("contactSource", "ФОС МП");
            foreach (var fieldViewModel in FieldViewModels)
            {
                // caseFiles was already filled from the uploads, so a field with that name is
                // skipped to avoid a duplicate key.
                if (fieldViewModel.EnglishName is "caseFiles") continue;
                // Phone text is stripped to digits in place, so the field itself changes too; for
                // example "(12) 34-5" becomes "12345".
                if (fieldViewModel.HasPhoneMask) fieldViewModel.Text = Regex.Replace(fieldViewModel.Text, "[^0-9]", "", RegexOptions.None, TimeSpan.FromSeconds(60));
                switch (fieldViewModel.FieldType)
                {
                    // An unset bool is sent as false.
                    case FieldType.Bool: respondDictionary.Add(fieldViewModel.EnglishName, fieldViewModel.BoolResult ?? false);
                        continue;
                    // Text longer than 6 characters is sent as typed; otherwise digits are masked,
                    // so "010124" becomes "01.01.24". Empty or shorter input makes Mask return an
                    // empty string.
                    case FieldType.Date: respondDictionary.Add(fieldViewModel.EnglishName, fieldViewModel.Text.Length > 6 ? fieldViewModel.Text : Mask(fieldViewModel.Text, "##.##.##"));
                        continue;
                    // Same rule with a threshold of 10: "0101241230" becomes "01.01.24, 12:30".
                    case FieldType.DateTime: respondDictionary.Add(fieldViewModel.EnglishName, fieldViewModel.Text.Length > 10 ? fieldViewModel.Text : Mask(fieldViewModel.Text, "##.##.##, ##:##"));
                        continue;
                }
                switch (fieldViewModel.EnglishName)
                {
                    case ShopsEnglishName:
                        // The shop label is looked up across all cities' shops, and the first
                        // match's CRM id is sent; an unknown label sends an empty string.
                        var text = _shops.FirstOrDefault(shop => shop.SiteLabel == fieldViewModel.Text)?.SiteCrmId.ToString();
                        if (text is null) text = string.Empty;
                        respondDictionary.Add(fieldViewModel.EnglishName, text);
                        continue;
                    case ChannelsEnglishName:
                        var preferredCommunicationMethod = _communicationMethods?.FirstOrDefault(method => method.Name == fieldViewModel.Text)?.Code.ToString();
                        // An unmatched channel name leaves the key out of the request altogether.
                        if (preferredCommunicationMethod is null) continue;
                        respondDictionary.Add(fieldViewModel.EnglishName, preferredCommunicationMethod);
                        continue;
                 
                    // Fields without an EnglishName are not sent.
                    default: if (!string.IsNullOrEmpty(fieldViewModel.EnglishName)) respondDictionary.Add(fieldViewModel.EnglishName, fieldViewModel.Text);
                        break;
                }
            }
        }

        private async Task AddItemsToSelectorField(FieldItemViewModel fieldItemViewModel)
        {
            // Every call shows the loading state and ends in Default, so calls made one after
            // another flicker between the two.
            State = VisualState.InProgress;
            if (fieldItemViewModel.FieldType != FieldType.ListSelection)
            {
                State = VisualState.Default;
                return;
            }
            if (fieldItemViewModel.EnglishName == ChannelsEnglishName)
            {
                var channelsResult = await _dynamicFeedbackService.GetChannels();
                // A failed channel request leaves the field's previous item list in place.
                if (channelsResult.IsSuccess)
                {
                    _communicationMethods = channelsResult.Value.CommunicationMethods;
                    fieldItemViewModel.ListPickerItemViewModels = _communicationMethods?.Select(method =>
                        new ListPickerItemViewModel(method.Name ?? "")).ToList() 
                        ?? new List<ListPickerItemViewModel>();
                }
            }
            else
            {
                // The cities request runs for every list field that is not the channel field,
                // including fields whose name matches neither case below; a failed request leaves
                // the list unchanged.
                var citiesResult = await _dynamicFeedbackService.GetCities();
                switch (fieldItemViewModel.EnglishName)
                {
                    case CitiesEnglishName when citiesResult.IsSuccess && citiesResult.Value.Cities is not null:
                        _cities.Clear();
                        // The cache is replaced rather than appended, so loading the city field
                        // twice does not duplicate cities.
                        _cities.AddRange(citiesResult.Value.Cities);
                        fieldItemViewModel.ListPickerItemViewModels = citiesResult.Value.Cities.Select(city =>
                            new ListPickerItemViewModel(city.LkpTown ?? "")).ToList();
                        break;
                    case ShopsEnglishName when citiesResult.IsSuccess && citiesResult.Value.Cities is not null:
                        List<ListPickerItemViewModel> listFromCity = new List<ListPickerItemViewModel>();
                        _shops.Clear();
                        // The shop field lists every shop from all cities; GetItemList narrows it
                        // once a city is chosen.
                        citiesResult.Value.Cities.ForEach(city =>
                        {
                            _shops.AddRange(city.Shops);
                        });
                        listFromCity = _shops.Select(shop =>
                            new ListPickerItemViewModel(shop.SiteLabel ?? "")).ToList();
                        fieldItemViewModel.ListPickerItemViewModels = listFromCity;
                        break;
                }
            }
            State = VisualState.Default;
        }

        private void AddTextOverProductNameFieldIfNotNull(List<FieldItemViewModel>? fieldViewModels, string? textOverProduct)
        {
            // When there is no GivenName field, nameField is null and IndexOf gives -1, so no
            // Warning row is inserted.
            FieldItemViewModel? nameField = fieldViewModels?.FirstOrDefault(x => x.EnglishName == "GivenName");
            int? nameIndex = fieldViewModels?.IndexOf(nameField);
            // Inserting at the field's index puts the Warning row directly above it, with the same
            // Position.
            if (nameIndex != -1) fieldViewModels?.Insert((int)nameIndex!, new FieldItemViewModel(FieldType.Warning, new FeedbackFieldDto { Binding = false, Display = true, Position = nameField?.Position ?? -1 }));
            var field = fieldViewModels?.FirstOrDefault(x => x.EnglishName == "productName");
            var indexView = fieldViewModels?.IndexOf(field);
            // The Info row is added above productName whenever that field exists, even when
            // textOverProduct is null.
            if (indexView != -1) fieldViewModels?.Insert((int)indexView!, new FieldItemViewModel(FieldType.Info, new FeedbackFieldDto { Name = textOverProduct, NameFos = textOverProduct, Binding = false, Display = true, Position = field?.Position ?? -1 }));
        }

        /// <summary>
        /// Passed in by the caller and never changed by this view model; a null ForCase means the
        /// general shopping case.
        /// </summary>
        public class Parameter
        {
            public FeedbackState CurrentState { get; set; }
            public ForCase? ForCase { get; set; }

            public Parameter(FeedbackState state, ForCase? forCase = null)
            {
                CurrentState = state;
                ForCase = forCase;
            }
        }

        /// <summary>
        /// Maps the server's numeric type codes 1 to 11 to field types; any other code gives
        /// Undefined.
        /// </summary>
        private static FieldItemViewModel ToFieldViewModel(FeedbackFieldDto field)
        {
            return field.Type switch
            {
                1 => new FieldItemViewModel(FieldType.Bool, field),
                2 => new FieldItemViewModel(FieldType.DateTime, field),
                3 => new FieldItemViewModel(FieldType.Date, field),
                4 => new FieldItemViewModel(FieldType.Integer, field),
                5 => new FieldItemViewModel(FieldType.Float, field),
                6 => new FieldItemViewModel(FieldType.ListSelection, field),
                7 => new FieldItemViewModel(FieldType.TextField50, field),
                8 => new FieldItemViewModel(FieldType.TextField250, field),
                9 => new FieldItemViewModel(FieldType.TextField500, field),
                10 => new FieldItemViewModel(FieldType.TextFieldUnlimited, field),
                11 => new FieldItemViewModel(FieldType.File, field),
                _ => new FieldItemViewModel(FieldType.Undefined, field)
            };
        }

        /// <summary>
        /// Each substitute character in the mask takes the next character of value in turn, and all
        /// other mask characters are copied as they are. When value runs out, indexing throws and
        /// an empty string comes back; extra characters in value are ignored.
        /// </summary>
        private string Mask(string value, string mask, char substituteChar = '#')
        {
            int valueIndex = 0;
            try
            {
                // ToArray runs inside the try, so the lazy Select throws here and the catch
                // handles it.
                return new string(mask.Select(maskChar => (maskChar == substituteChar) ? value[valueIndex++] : maskChar).ToArray());
            }
            catch (System.IndexOutOfRangeException)
            {
                return string.Empty;
            }
        }
    }
}
