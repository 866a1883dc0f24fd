/*
 * Loads the stream catalogue and turns it into a flat list of block headers and stream tiles for a
 * bound view. Start and OnRefresh both put LoadStreamData on one shared TaskQueue without awaiting
 * it; Start drives State through InProgress, while OnRefresh drives IsRefreshing. LoadStreamData
 * fetches streams for the environment-dependent ApplicationId and rebuilds StreamItemViewModels
 * with the live block first and the planned block second. On failure it copies the translated
 * title and message into ErrorTitle and ErrorMessage and sets State to Error. Tapping a live item
 * raises NavigateToStreamCommand with the same ApplicationId and the item's Id.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Networking;
using Environment = Lanmerio.Common.Networking.Environment;
using AsyncAwaitBestPractices;

namespace Lanmerio.Common.Streams;

/// <summary>
/// One row of the list: either a block header with IsBlockTitle true and only BlockTitle set, or a
/// stream tile with Id, image and availability.
/// </summary>
public class StreamItemViewModel
{
    public bool IsBlockTitle { get; }
    public string BlockTitle { get; }

    public string Id { get; }
    public string ImageUrl { get; }
    public bool IsAvailable { get; }

    /// <summary>
    /// Header rows keep an empty Id and ImageUrl and leave IsAvailable false, so OnStreamClicked
    /// ignores them.
    /// </summary>
    public StreamItemViewModel(string blockTitle)
    {
        IsBlockTitle = true;
        BlockTitle = blockTitle;
        Id = string.Empty;
        ImageUrl = string.Empty;
    }

    public StreamItemViewModel(string id, string imageUrl, bool isAvailable)
    {
        BlockTitle = string.Empty;
        Id = id;
        // The relative image path is appended to a fixed host prefix, so an empty path yields the
        // bare prefix rather than an empty string.
        ImageUrl = "https://api.shopstory.live" + imageUrl;
        IsAvailable = isAvailable;
    }
}

public class StreamListViewModel : ScreenViewModel
{
    private const string OnlineSoon = "Скоро в эфире";
    private const string OnlineNow = "Уже в эфире";
    
    private readonly StreamsService _streamsService;
    private readonly DefaultErrorTranslator _defaultErrorTranslator;
    private readonly IEnvironmentManager _environmentManager;

    /// <summary>
    /// Success and Loading are aliases with the same values as Default and InProgress, so State ==
    /// Success is true whenever State is Default.
    /// </summary>
    public enum VisualState
    {
        Default,
        InProgress,
        Error,
        Success = Default,
        Loading = InProgress
    }

    private VisualState _visualState;
    public VisualState State 
    { 
        get => _visualState;
        private set
        {
            if (_visualState == value) return;
            _visualState = value;
            RaisePropertyChanged(nameof(State));
        } 
    }

    private string _errorTitle = "Упс! Что-то пошло не так.";
    public string ErrorTitle
    {
        get => _errorTitle;
        private set 
        {
            if (_errorTitle == value) return;
            _errorTitle = value;
            RaisePropertyChanged(nameof(ErrorTitle));
        }
    }
    
    private string _errorMessage = "Небольшие технические проблемы,\nпопробуйте обновить экран.";
    public string ErrorMessage
    {
        get => _errorMessage;
        private set 
        {
            if (_errorMessage == value) return;
            _errorMessage = value;
            RaisePropertyChanged(nameof(ErrorMessage));
        }
    }
    
    private bool _isRefreshing;
    public bool IsRefreshing 
    { 
        get => _isRefreshing;
        private set
        {
            if (_isRefreshing == value) return;
            _isRefreshing = value;
            RaisePropertyChanged(nameof(IsRefreshing));
        } 
    }
    
    /// <summary>
    /// Evaluated again on every access, so loads and navigation use whichever environment is
    /// current at that moment.
    /// </summary>
    private string ApplicationId => _environmentManager.CurrentEnvironment == Environment.Production ? "YOUR_STREAMS_APP_ID" : "YOUR_STREAMS_TEST_APP_ID";

    /// <summary>
    /// Shared by Start and OnRefresh, so both kinds of load go through one queue.
    /// </summary>
    private readonly TaskQueue _getStreamListTaskQueue = new();

    public readonly string Title = "LIVE";
    public readonly UICommand<StreamViewModel.Parameter, StreamViewModel.Parameter> NavigateToStreamCommand = new(p => p);

    private ObservableRangeCollection<StreamItemViewModel> _streamItemViewModels = new();
    public ObservableRangeCollection<StreamItemViewModel> StreamItemViewModels
    {
        get => _streamItemViewModels;
        set
        {
            if (Equals(_streamItemViewModels, value)) return;
            _streamItemViewModels = value;
            RaisePropertyChanged(nameof(StreamItemViewModels));
        }
    }

    public StreamListViewModel(StreamsService streamsService,
        DefaultErrorTranslator defaultErrorTranslator,
        IEnvironmentManager environmentManager)
    {
        _streamsService = streamsService;
        _defaultErrorTranslator = defaultErrorTranslator;
        _environmentManager = environmentManager;
    }

    public override async Task Start()
    {
        await base.Start();

        _getStreamListTaskQueue.Enqueue(async () =>
        {
            State = VisualState.InProgress;
            await LoadStreamData();
        })
        .SafeFireAndForget();
    }

    /// <summary>
    /// Pull-to-refresh path: it leaves State untouched and shows progress only through
    /// IsRefreshing.
    /// </summary>
    public void OnRefresh()
    {
        _getStreamListTaskQueue.Enqueue(async () =>
        {
            IsRefreshing = true;
            await LoadStreamData();
            IsRefreshing = false;
        })
        .SafeFireAndForget();
    }

    public void OnStreamClicked(StreamItemViewModel streamItemViewModel)
    {
        // Only live items have IsAvailable true, so taps on planned items and headers do nothing.
        if (streamItemViewModel.IsAvailable) NavigateToStreamCommand.Trigger(new StreamViewModel.Parameter(ApplicationId, streamItemViewModel.Id));
    }

    private async Task LoadStreamData()
    {
        // The list is cleared before the request, so it stays empty when the call fails.
        StreamItemViewModels.Clear();

        var result = await _streamsService.GetStreams(ApplicationId);

        if (result.IsSuccess)
        {
            var streamList = result.Value;

            // A null Body or list gives null here and skips the block. A stream without preview
            // images gets an empty path, and a null Id becomes empty.
            var onlineStreamViewModels =
                streamList.Body?.AvailableStreams?.Select(x =>
                    new StreamItemViewModel(x.Id ?? string.Empty, x.PreviewImages?.FirstOrDefault()?.Src ?? string.Empty, true)).ToList();

            if (onlineStreamViewModels is not null &&
                onlineStreamViewModels.Count > 0)
            {
                // The header is added only for a non-empty block. For example, two live streams
                // and zero planned ones give three rows: the live header and two tiles.
                StreamItemViewModels.Add(new StreamItemViewModel(OnlineNow));
                StreamItemViewModels.AddRange(onlineStreamViewModels);
            }

            var planedStreamViewModels =
                streamList.Body?.PlannedStreams?.Select(x =>
                    new StreamItemViewModel(x.Id ?? string.Empty, x.PreviewImages?.FirstOrDefault()?.Src ?? string.Empty, false)).ToList();

            if (planedStreamViewModels is not null &&
                planedStreamViewModels.Count > 0)
            {
                StreamItemViewModels.Add(new StreamItemViewModel(OnlineSoon));
                StreamItemViewModels.AddRange(planedStreamViewModels);
            }
        }

        // Reset first so a load started from Start leaves InProgress. On failure State then moves
        // on to Error, so observers briefly see Default.
        State = VisualState.Default;

        if (result.IsFailure)
        {
            var (title, message) = _defaultErrorTranslator.Translate(result.Error);
            ErrorTitle = title;
            ErrorMessage = message;
            State = VisualState.Error;
        }
    }
}
