/*
 * Drives a support chat screen. It loads the cached message list from SupportChatMessageManager,
 * turns each CacheMessage into an item view model with date separators and grouped bubble layouts,
 * and keeps ItemViewModels in step with later collection changes. The connection follows the
 * screen lifecycle: OnResumed connects and subscribes to message, button and disconnect events
 * until pause, OnPaused and Dispose disconnect, and a dropped connection is reopened while the
 * device has internet access. Commands send typed text, quick-reply macros or uploaded files, and
 * an upload failure opens an error screen whose answer can trigger a retry. The semaphore
 * _itemViewModelsUpdate serializes rebuilds of message items and macro buttons.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reactive;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.DynamicFeedback;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.SupportChat.ItemViewModels;
using Lanmerio.Common.SupportChat.Models;
using AsyncAwaitBestPractices;
using EBind;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using NLog;

namespace Lanmerio.Common.SupportChat;

public class SupportChatViewModel : ScreenViewModel
{
    /// <summary>
    /// Screen state driving the view: normal content, a progress indicator, or an error shown when
    /// loading messages fails.
    /// </summary>
    public enum VisualState
    {
        Default,
        IsProgress,
        Error,
        /// <summary>
        /// Alias with the same underlying value as IsProgress, so either name selects the progress
        /// state.
        /// </summary>
        Progress = IsProgress,
    }

    /// <summary>
    /// Macro text compared by exact match in UpdateMacros, which moves this button to the end of
    /// the list.
    /// </summary>
    private const string OPERATOR_CALL = "Вызов оператора";
    private readonly SupportChatMessageManager _supportChatMessageManager;
    private readonly IBeesenderFileUploader _beesenderFileUploader;
    private readonly IDataBroker _dataBroker;
    private readonly IPickerOptionsProvider _pickerOptionsProvider;
    private readonly IInfoMessageService _infoMessageService;
    private readonly Func<CacheMessage, MessageLayoutType, IncomingMessageViewModel> _incomingMessageViewModelFactory;
    private readonly Func<SupportChatViewModel, CacheMessage, MessageLayoutType, OutgoingMessageViewModel> _outgoingMessageViewModelFactory;
    /// <summary>
    /// Initial count 1, so it acts as an async lock; OnMessagesChanged and UpdateMacros both take
    /// it, so list rebuilds and macro updates never overlap.
    /// </summary>
    private readonly SemaphoreSlim _itemViewModelsUpdate = new SemaphoreSlim(1);

    private VisualState _state;

    /// <summary>
    /// Rows shown in the chat: date separators, status rows and message bubbles, rebuilt or patched
    /// by OnMessagesChanged.
    /// </summary>
    public ObservableRangeCollection<BaseSupportChatItemViewModel> ItemViewModels { get; } = new()
    {
        ShouldDeferEvents = false
    };

    public ObservableRangeCollection<MacroItemViewModel> MacroItemViewModels { get; } = new()
    {
        ShouldDeferEvents = false
    };

    public UICommand CloseCommand { get; } = new();
    public UICommand SendCommand { get; } = new();
    public UICommand SelectFileCommand { get; } = new();
    public UICommand TakePhotoOrVideoCommand { get; } = new();
    public UICommand SelectFromGalleryCommand { get; } = new();
    public UICommand<DynamicFeedbackViewModel.Parameter> NavigateToFeedbackCommand { get; } = new();

    /// <summary>
    /// Converts the tapped outgoing message view model into the resend screen's parameter by
    /// passing along its Message.
    /// </summary>
    public UICommand<SupportChatSendErrorViewModel.Parameter, OutgoingMessageViewModel> OpenResendCommand { get; }
        = new(p => new SupportChatSendErrorViewModel.Parameter(p.Message));

    public UICommand<MacroItemViewModel> MacroSelectedCommand { get; } = new();

    public UICommand<BrokerToken> OpenFileSendErrorCommand { get; } = new();

    public SupportChatViewModel(
        SupportChatMessageManager supportChatMessageManager,
        IBeesenderFileUploader beesenderFileUploader,
        IDataBroker dataBroker,
        IPickerOptionsProvider pickerOptionsProvider,
        IInfoMessageService infoMessageService,
        Func<CacheMessage, MessageLayoutType, IncomingMessageViewModel> incomingMessageViewModelFactory,
        Func<SupportChatViewModel, CacheMessage, MessageLayoutType, OutgoingMessageViewModel> outgoingMessageViewModelFactory)
    {
        _supportChatMessageManager = supportChatMessageManager;
        _beesenderFileUploader = beesenderFileUploader;
        _dataBroker = dataBroker;
        _pickerOptionsProvider = pickerOptionsProvider;
        _infoMessageService = infoMessageService;
        _incomingMessageViewModelFactory = incomingMessageViewModelFactory;
        _outgoingMessageViewModelFactory = outgoingMessageViewModelFactory;
        // Each command runs its async handler, and the subscriptions are tied to CloseDisposable
        // so they end with the screen.
        SendCommand.PerformTask(SendMessage).Subscribe().AddTo(CloseDisposable);
        MacroSelectedCommand.PerformTask(SendMacro).Subscribe().AddTo(CloseDisposable);
        SelectFileCommand.PerformTask(SelectFile).Subscribe().AddTo(CloseDisposable);
        TakePhotoOrVideoCommand.PerformTask(TakePhotoOrVideo).Subscribe().AddTo(CloseDisposable);
        SelectFromGalleryCommand.PerformTask(SelectFromGallery).Subscribe().AddTo(CloseDisposable);
        // The chat screen is shown without the tab bar.
        TabBarVisible = false;
    }

    public VisualState State
    {
        get => _state;
        private set => SetProperty(ref _state, value);
    }

    public string Title => "Чат c АШАН";

    public string SelectFileText => "Выбор файлов";

    public string TakePhoteOrVideoText => "Снять фото или видео";

    public string SelectFromGalleryText => "Медиатека";

    public string MessagePlaceholder => "Сообщение";

    public string Message
    {
        get => _message;
        set
        {
            // Ignoring an equal value avoids a redundant PropertyChanged event and a needless
            // SendButtonEnabled recalculation.
            if (string.Equals(_message, value))
            {
                return;
            }

            _message = value;
            RaisePropertyChanged();

            // The send button follows the text: "" or "   " gives false, "hi" gives true.
            SendButtonEnabled = !string.IsNullOrWhiteSpace(_message);
        }
    }

    private string _message = "";

    public bool SendButtonEnabled
    {
        get => _sendButtonEnabled;
        set => SetProperty(ref _sendButtonEnabled, value);
    }

    private bool _sendButtonEnabled;

    public override async Task Start()
    {
        await base.Start();

        // The macros request starts before LoadMessages, so both run concurrently; the macros are
        // applied only after the messages finish loading.
        var macrosTask = _supportChatMessageManager.GetMacrosAsync();

        // Для корректного отображения состояния прогресса на экране.
        await Task.WhenAll(LoadMessages(), macrosTask);
        // Safe to read Result here because WhenAll has already awaited macrosTask; a fault would
        // have thrown on the line above.
        await UpdateMacros(macrosTask.Result);
    }

    public override async Task OnResumed()
    {
        await base.OnResumed();
        // Connects before subscribing, so the handlers below are attached only once ConnectAsync
        // completes.
        await _supportChatMessageManager.ConnectAsync();
        
        // Each handler is wrapped so disposing PauseDisposable unsubscribes it, so every resume
        // adds exactly one subscription per event.
        _supportChatMessageManager.OnMessageUpdated += new DisposableDelegate<EventHandler<CacheMessage>>(
            OnMessageUpdated, d => _supportChatMessageManager.OnMessageUpdated -= d).AddTo(PauseDisposable);
        _supportChatMessageManager.OnButtonsUpdated += new DisposableDelegate<EventHandler<List<string>>>(
            OnButtonsUpdated, d => _supportChatMessageManager.OnButtonsUpdated -= d).AddTo(PauseDisposable);
        _supportChatMessageManager.OnDisconnected += new DisposableDelegate<EventHandler>(
            OnDisconnected, d => _supportChatMessageManager.OnDisconnected -= d).AddTo(PauseDisposable);
        // Also listens to platform connectivity changes so the chat reconnects when the network
        // returns.
        Connectivity.ConnectivityChanged += new DisposableDelegate<EventHandler<ConnectivityChangedEventArgs>>(
            OnConnectivityChanged, v => Connectivity.ConnectivityChanged -= v).AddTo(PauseDisposable);
    }

    public override async Task OnPaused()
    {
        await base.OnPaused();
        _supportChatMessageManager.Disconnect();
    }

    private void OnDisconnected(object? sender, EventArgs e)
    {
        // Reconnects only with full internet access; otherwise it waits for OnConnectivityChanged
        // to report that the network is back.
        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
        {
            _supportChatMessageManager.ConnectAsync().SafeFireAndForget();
        }
    }

    private void OnConnectivityChanged(object? sender, ConnectivityChangedEventArgs e)
    {
        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
        {
            _supportChatMessageManager.ConnectAsync().SafeFireAndForget();
        }
    }

    public override void Dispose()
    {
        // Disconnects before the base disposal so the manager connection does not outlive the
        // screen.
        _supportChatMessageManager.Disconnect();
        base.Dispose();
    }

    private async Task LoadMessages()
    {
        // The progress state stays visible for at least the 100 ms delay plus the fetch time, and
        // 500 ms more after a success.
        State = VisualState.IsProgress;
        await Task.Delay(100); // Для корректного отображения состояния прогресса на экране.
        var messageModels = await _supportChatMessageManager.GetMessages();

        // On failure the screen switches to Error and stays there, since no subscription to
        // message changes is made.
        if (messageModels.IsFailure)
        {
            State = VisualState.Error;
            return;
        }

        // Later edits to the cached collection flow into OnMessagesChanged, which either patches
        // ItemViewModels in place or rebuilds them; the subscription ends with CloseDisposable.
        messageModels.Value.SubscribeToCollectionChanged(
            args => OnMessagesChanged(args, messageModels.Value), 
            CloseDisposable);
        
        // Passing null args sends OnMessagesChanged down its full-rebuild branch, which builds the
        // initial item list from every loaded message.
        OnMessagesChanged(null, messageModels.Value);
        
        await Task.Delay(500);
        State = VisualState.Default;
    }

    private async Task SendMacro(MacroItemViewModel viewModel)
    {
        // The leave-feedback macro is not sent as a message; it opens the feedback screen with
        // topic and category preset for the chatbot case.
        if (_supportChatMessageManager.IsLeaveFeedbackButton(viewModel.MacroText))
        {
            NavigateToFeedbackCommand.Trigger(new DynamicFeedbackViewModel.Parameter(
                FeedbackState.WithTopicAndCategory,
                ForCase.Chatbot));
            return;
        }

        // Macro buttons are cleared on the main thread before the macro text is sent, so they
        // disappear once one is chosen.
        await MainThread.InvokeOnMainThreadAsync(() => _supportChatMessageManager.ClearMacro());

        await _supportChatMessageManager.SendMessage(viewModel.MacroText);
    }


    private async Task SendMessage(Unit _)
    {
        // Guards against sending empty or whitespace text even if the command fires while the
        // button is disabled.
        if (!SendButtonEnabled)
        {
            return;
        }

        var text = Message;
        // Clearing the field first also disables the send button through the Message setter, so
        // the same text cannot be sent twice while the send is awaited.
        Message = "";
        await _supportChatMessageManager.SendMessage(text);
    }

    private Task SelectFile(Unit _) =>
        SendFileAsync(async () => await FilePicker.PickAsync(_pickerOptionsProvider.FilePickOptions));

    /// <summary>
    /// Only this path goes through the camera permission flow; file and gallery picking call their
    /// pickers directly.
    /// </summary>
    private Task TakePhotoOrVideo(Unit _) =>
        SendFileAsync(async () =>
            await RequestPermissionsIfNeed(
                "Предоставьте доступ к камере",
                "Доступ к камере необходим, чтобы снимать фото для последующей отправки в чат",
                async () => await MediaPicker.CapturePhotoAsync()));

    private Task SelectFromGallery(Unit _) =>
        SendFileAsync(async () => await MediaPicker.PickPhotoAsync());

    /// <summary>
    /// Returns the file from getFile only when camera permission is granted; in every other case it
    /// returns null, which SendFileAsync treats as "nothing to send".
    /// </summary>
    private async Task<FileResult?> RequestPermissionsIfNeed(
        string title,
        string description,
        Func<Task<FileResult?>> getFile)
    {
        // Shows an alert with Close and a Settings button; a positive answer opens the app's
        // system settings page so the user can grant camera access.
        async Task SettingsActionAsync()
        {
            var response = await _infoMessageService.ShowAlertAsync(
                title,
                description,
                new[] { new AlertButton { Title = "Закрыть", Type = ActionType.Negative }, AlertButtons.Settings });
            if (response?.Type == ActionType.Positive)
            {
                AppInfo.ShowSettingsUI();
            }
        }

        // When the platform says a rationale should be shown, the user has already refused once,
        // so the code sends them to settings instead of asking again.
        var should = Permissions.ShouldShowRationale<Permissions.Camera>();

        if (should)
        {
            await SettingsActionAsync();
            return null;
        }

        var cameraStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();

        // On iOS a denied permission cannot be requested again from the app, so the user is
        // directed to settings.
        if (cameraStatus == PermissionStatus.Denied && !should && DeviceInfo.Platform == DevicePlatform.iOS)
        {
            await SettingsActionAsync();
            return null;
        }

        // Asks for camera permission; anything other than Granted, such as Denied or Restricted,
        // ends the flow without a file.
        if (await Permissions.RequestAsync<Permissions.Camera>() != PermissionStatus.Granted)
        {
            return null;
        }

        // Any exception from capture, including a permission exception, is turned into null so the
        // caller quietly sends nothing.
        try
        {
            var file = await getFile(); // для iOS все равно почему-то выдается PermissionException
            return file;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Gets a file, uploads it, then sends a chat message that references the upload; on upload
    /// failure it shows an error screen and, if the user agrees, starts over by calling getFile
    /// again.
    /// </summary>
    private async Task SendFileAsync(Func<Task<FileResult?>> getFile)
    {
        var file = await getFile();
        // Null means the user cancelled the picker or the permission flow, so nothing is uploaded
        // and the state does not change.
        if (file == null)
        {
            return;
        }

        // The progress state covers only the upload itself; the later SendMessage runs with the
        // screen back in Default.
        State = VisualState.IsProgress;
        var uploadResult = await _beesenderFileUploader.UploadFileAsync(file);
        State = VisualState.Default;
        if (uploadResult.IsSuccess)
        {
            // Only uploads of type File get a caption, e.g. "Отправлен файл report.pdf"; other
            // types are sent with empty text plus the upload result.
            var text = uploadResult.Value.MessageType == MessageType.File ? $"Отправлен файл {file.FileName}" : "";
            await _supportChatMessageManager.SendMessage(text, uploadResult.Value);
            return;
        }

        // The error screen gets its parameter through the data broker: Push stores it and returns
        // a token, and the command passes that token to the navigation.
        var parameter = new SupportChatSendFileViewModel.Parameter(UploadError2StatusCode(uploadResult.Error));
        OpenFileSendErrorCommand.Trigger(_dataBroker.Push(parameter));
        // Waits for the user's answer on the error screen; only Yes leads to a retry.
        var res = await parameter.WaitForResultAsync();
        if (res == AgreeState.Yes)
        {
            // A retry calls getFile again, so the user picks or captures the file anew instead of
            // reusing the failed one.
            await SendFileAsync(getFile);
        }
    }

    /// <summary>
    /// Despite its name, returns user-facing error text: a server message containing "Invalid file
    /// extension." maps to a wrong-format text, any other server message is returned as is, and
    /// every other kind of error gives an unknown-error text.
    /// </summary>
    private string UploadError2StatusCode(ServiceError serviceError)
    {
        if (serviceError is UnsuccessfulStatusCodeError<DTO.UploadFileResponseDTO> uploadError
            && uploadError.Content is { } response
            && response.Error is { } error)
        {
            return error.Contains("Invalid file extension.") ? "Неверный формат файла" : error;
        }

        return "Неизвестная ошибка";
    }

    private async Task UpdateMacros(IReadOnlyList<string> macros)
    {
        await _itemViewModelsUpdate.WaitAsync();

        try
        {
            // Works on a copy so the caller's list is not changed when the operator-call entry is
            // moved.
            var copy = new List<string>(macros);
            // Example: ["Вызов оператора", "A", "B"] becomes ["A", "B", "Вызов оператора"]; only
            // the first matching entry is moved.
            var ind = copy.IndexOf(OPERATOR_CALL); // При вызове оператора показываем кнопку не первой
            if (ind >= 0)
            {
                copy.RemoveAt(ind);
                copy.Add(OPERATOR_CALL);

            }

            // The replacement is only scheduled on the main thread and not awaited, so the
            // semaphore is released after scheduling rather than after the buttons are replaced.
            MainThread.InvokeOnMainThreadAsync(
                () => MacroItemViewModels.ReplaceRange(copy.Select(m => new MacroItemViewModel(m))))
                    .SafeFireAndForget();
        }
        finally
        {
            _itemViewModelsUpdate.Release();
        }
    }

    /// <summary>
    /// Builds the full item list in one pass: a date row before the first message and at each
    /// change of calendar date, and a grouped bubble layout for each run of same-type messages.
    /// </summary>
    private ICollection<BaseSupportChatItemViewModel> ViewModelCollectionFromModels(
        ICollection<CacheMessage>? models)
    {
        var result = new List<BaseSupportChatItemViewModel>();

        // A null or empty input gives an empty list, so the screen shows no rows, not even a date
        // row.
        if (models == null || !models.Any())
        {
            return result;
        }

        var messages = models.ToArray();
        var consistentSequence = false;
        var date = models.First().SendTime.Date;
        result.Add(new DateItemViewModel(date));
        for (var i = 0; i < messages.Length; i++)
        {
            if (date != messages[i].SendTime.Date)
            {
                result.Add(new DateItemViewModel(messages[i].SendTime));
                date = messages[i].SendTime.Date;
            }

            var messageVM = MessageViewModelFromType(messages[i]);
            // The previous message is the last cached-message item already added, so any date row
            // in between is skipped when looking for it.
            var prevMessageVM = result.LastOrDefault(vm => vm is BaseCachedSupportChatItemViewModel) as BaseMessageViewModel;
            var isConsequtive = CheckMessageConsequtiveness(prevMessageVM, messageVM, i);

            // Layout trace for types A, A, A, B: the first A stays Single; the second A starts a
            // run (first A Upper, second A Lower); the third A makes the second Middle and itself
            // Lower; B breaks the run and stays Single.
            if (consistentSequence)
            {
                // Уже находимся в последовательности однотипных сообщений.
                if (isConsequtive)
                {
                    // В последовательности однотипных сообщений все последующие сообщения того же типа, что и текущее.
                    prevMessageVM!.Layout = MessageLayoutType.Middle;
                    (messageVM as BaseMessageViewModel)!.Layout = MessageLayoutType.Lower;
                }
                else
                {
                    // Последовательность прервалась.
                    consistentSequence = false;
                }
            }
            else if (isConsequtive)
            {
                // Начинается новая последовательность.
                consistentSequence = true;
                // A run needs at least two messages, so the earlier one becomes the top bubble and
                // the current one the bottom until a later message extends the run.
                prevMessageVM!.Layout = MessageLayoutType.Upper;
                (messageVM as BaseMessageViewModel)!.Layout = MessageLayoutType.Lower;
            }

            result.Add(messageVM);
        }

        return result;
    }
    
    /// <summary>
    /// Handles changes to the cached message collection: a plain Add into a non-empty list is
    /// inserted in place with neighbour layouts adjusted, and every other change, including the
    /// initial null-args call, rebuilds the whole list. Being async void, it must not throw out of
    /// this method.
    /// </summary>
    private async void OnMessagesChanged(
        NotifyCollectionChangedEventArgs? args, 
        ObservableCollection<CacheMessage> messageModels)
    {
        try
        {
            await _itemViewModelsUpdate.WaitAsync();

            // The in-place path needs existing items to position against; adds into an empty list,
            // removals, replacements and resets fall through to the full rebuild.
            if (args is { Action: NotifyCollectionChangedAction.Add, NewItems: not null, OldItems: null } &&
                ItemViewModels.Count > 0)
            {
                // NewStartingIndex is a position among the messages, while ItemViewModels also
                // holds date rows, so the position has to be mapped.
                var messageIndex = args.NewStartingIndex;
                foreach (CacheMessage message in args.NewItems)
                {
                    var index = messageIndex;
                    var messageVM = MessageViewModelFromType(message);

                    if (index != 0)
                    {
                        // The message before the insertion point is the (index - 1)th non-date
                        // item; inserting right after it makes up for date rows in between.
                        BaseSupportChatItemViewModel? prevItemViewModelCandidate =
                            ItemViewModels.Where(ivm => ivm is not DateItemViewModel)
                                .ElementAtOrDefault(index - 1);

                        if (prevItemViewModelCandidate is not null)
                        {
                            // Если предыдущее является DateItemViewModel индекс последующего будет на один больше начального
                            index = ItemViewModels.IndexOf(prevItemViewModelCandidate) + 1;
                        }
                    }

                    // A message landing at the very top goes after a leading date row so the date
                    // stays the first row.
                    if (index == 0 && messageVM is not DateItemViewModel && ItemViewModels.First() is DateItemViewModel)
                    {
                        // Если этот DateItemViewModel, то размещаем в начале коллекции. иначе после него.
                        index = 1;
                    }

                    if (messageVM is BaseMessageViewModel messageBaseVM)
                    {
                        var prevItemViewModel =
                            (index != 0 ? ItemViewModels.ElementAtOrDefault(index - 1) : null) as BaseMessageViewModel;
                        var nextItemViewModel =
                            ItemViewModels.ElementAtOrDefault(index) as BaseMessageViewModel;

                        // Neighbours count as the same run only when both are message view models
                        // with the same Message.Type.
                        var isPrevConsequtive = prevItemViewModel != null &&
                                                prevItemViewModel.Message.Type == messageBaseVM.Message.Type;
                        var isNextConsequtive = nextItemViewModel != null &&
                                                nextItemViewModel.Message.Type == messageBaseVM.Message.Type;

                        // Between two same-type neighbours the new message becomes Middle, and the
                        // neighbours keep their layouts.
                        if (isNextConsequtive && isPrevConsequtive)
                        {
                            messageBaseVM.Layout = MessageLayoutType.Middle;
                        }
                        else if (isPrevConsequtive)
                        {
                            // Типа прошлый - мидл, ставим мидл. если он low, то это значит, что мы добавили просто сообщение в конец, ок
                            if (prevItemViewModel!.Layout == MessageLayoutType.Lower)
                            {
                                // Appending to a run: the old bottom becomes Middle and the new
                                // message becomes the bottom, e.g. Upper, Lower plus a new one
                                // gives Upper, Middle, Lower.
                                prevItemViewModel.Layout = MessageLayoutType.Middle;
                            }

                            // если предыдущий был Single, то upper, он просто начал последовательность
                            if (prevItemViewModel.Layout == MessageLayoutType.Single)
                            {
                                // A lone same-type message becomes the top of a new two-message
                                // run.
                                prevItemViewModel.Layout = MessageLayoutType.Upper;
                            }

                            messageBaseVM.Layout = MessageLayoutType.Lower;
                        }
                        else if (isNextConsequtive)
                        {
                            // Тут типа есть какой то следующий, значит мы в начале вставили
                            if (nextItemViewModel!.Layout == MessageLayoutType.Upper)
                            {
                                // Prepending to a run: the old top becomes Middle and the new
                                // message becomes the new top.
                                nextItemViewModel.Layout = MessageLayoutType.Middle;
                            }

                            if (nextItemViewModel.Layout == MessageLayoutType.Single)
                            {
                                // A lone same-type message below the new one becomes the bottom of
                                // a new two-message run.
                                nextItemViewModel.Layout = MessageLayoutType.Lower;
                            }

                            messageBaseVM.Layout = MessageLayoutType.Upper;
                        }
                    }
                    
                    ItemViewModels.Insert(index, messageVM);
                    // Messages added together in one batch go into consecutive positions.
                    messageIndex++;
                }
            }
            else
            {
                // The full rebuild replaces every row in one locked operation, which resets all
                // layouts computed earlier.
                ItemViewModels.LockedInvoke(ivm => ivm.ReplaceRange(ViewModelCollectionFromModels(messageModels)));
            }
                
        }
        finally
        {
            _itemViewModelsUpdate.Release();
        }
    }

    /// <summary>
    /// True only when both items are message view models of the same Message.Type and this is not
    /// the first message; the first message never continues a run.
    /// </summary>
    private bool CheckMessageConsequtiveness(BaseMessageViewModel? prevMessageVM, BaseSupportChatItemViewModel currentItemVM, int currentIndex)
    {
        if (currentIndex == 0 || prevMessageVM == null)
        {
            return false;
        }

        if (currentItemVM is BaseMessageViewModel messageVM)
        {
            return messageVM.Message.Type == prevMessageVM.Message.Type;
        }

        return false;
    }

    /// <summary>
    /// Every message bubble starts as Single, and ViewModelCollectionFromModels or
    /// OnMessagesChanged then adjust its layout for grouping. System messages become status rows,
    /// and any other type throws.
    /// </summary>
    private BaseSupportChatItemViewModel MessageViewModelFromType(CacheMessage message)
    {
        BaseSupportChatItemViewModel messageViewModel;
        switch (message.Type)
        {
            case CacheMessageType.Incoming:
                messageViewModel = _incomingMessageViewModelFactory.Invoke(message, MessageLayoutType.Single);
                break;
            case CacheMessageType.Outgoing:
                messageViewModel = _outgoingMessageViewModelFactory.Invoke(this, message, MessageLayoutType.Single);
                break;
            case CacheMessageType.System:
                messageViewModel = new StatusItemViewModel();
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(message), message.Type, null);
        }
        
        return messageViewModel;
    }

    private void OnMessageUpdated(object? _, CacheMessage message)
    {
        // Iterates over a snapshot taken under the collection lock, so concurrent inserts or
        // rebuilds do not change the list while it is being searched.
        foreach (var itemVM in
                 ItemViewModels.LockedInvoke(ivm => new List<BaseSupportChatItemViewModel>(ivm)))
        {
            // Only the first item with a matching MessageId is refreshed, on the main thread; if
            // none matches, the update is ignored.
            if (itemVM is BaseMessageViewModel messageVM && messageVM.MessageId == message.Id)
            {
                MainThread.BeginInvokeOnMainThread(() => { messageVM.OnMessageUpdated(); });
                return;
            }
        }
    }

    private void OnButtonsUpdated(object? _, List<string> macros)
    {
        // Runs UpdateMacros without awaiting it; it still waits its turn on the semaphore shared
        // with message updates.
        UpdateMacros(macros).SafeFireAndForget();
    }
}
