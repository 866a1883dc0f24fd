/*
 * Searches stores by a typed query. Two subscriptions watch SearchQuery: one waits for 400 ms of
 * no typing and searches queries of three or more characters, and the other clears the results for
 * shorter ones. Start reads the user's position once, and searches pass it to the store repository
 * when it is known. Results become StoresItemViewModel items while SearchState tells the view
 * which of content, progress or not found to show. Picking an item sends a details parameter
 * carrying only the store id.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Location;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Logs;
using Lanmerio.Common.Profile.Stores.Repositories;
using Microsoft.Maui.Devices.Sensors;

namespace Lanmerio.Common.Profile.Stores;

public sealed class StoresSearchViewModel : ScreenViewModel
{
    /// <summary>
    /// For example, "ab" clears the results, while "abc" starts a search once typing pauses.
    /// </summary>
    private const int MinSearchQueryLength = 3;
    /// <summary>
    /// Only exposed through MaxQueryLength for the view; nothing in this class cuts a longer query.
    /// </summary>
    private const int MaxSearchQueryLength = 30;
    private readonly ILogService _logService;
    private readonly ILocationService _locationService;
    private readonly IStoreRepository _storeRepository;
    /// <summary>
    /// Null until Start has finished, so searches before then run without a position.
    /// </summary>
    private Location _currentGeoPosition;
    private string _searchQuery = string.Empty;
    private SearchVisualState _searchState;
    private IReadOnlyList<StoresItemViewModel> _searchProductResults = new List<StoresItemViewModel>();
    private readonly Subject<StoreDetailsViewModel.Parameter> _navigateNext = new();

    public StoresSearchViewModel(ILogService logService, ILocationService locationService, IStoreRepository storeRepository)
    {
        _logService = logService;
        _locationService = locationService;
        _storeRepository = storeRepository;
        // Typing "a", "ab" and "abc" within 400 ms gives one value, "abc", and so one search.
        this.OnPropertyChanges(x => x.SearchQuery)
            .Throttle(TimeSpan.FromMilliseconds(400))
            .Where(query => query.Length >= MinSearchQueryLength)
            .PerformSamplingTask(SearchAsync)
            .Subscribe();
        // There is no throttle here, so shortening the query clears at once. Only the result list
        // is emptied, and SearchState keeps its last value.
        this.OnPropertyChanges(x => x.SearchQuery)
            .Where(query => query.Length < MinSearchQueryLength)
            .PerformSamplingTask(ClearSearchAsync) // Logic for resetting Search module
            .Subscribe();
    }

    public SearchVisualState SearchState
    {
        get => _searchState;
        private set
        {
            if (_searchState == value)
            {
                return;
            }

            _searchState = value;
            RaisePropertyChanged();
        }
    }

    public string SearchQuery
    {
        get => _searchQuery;
        set
        {
            if (string.Equals(_searchQuery, value))
            {
                return;
            }

            _searchQuery = value;
            // IsSearchIconVisible depends on the query, so it is announced with it.
            RaisePropertyChanged(nameof(IsSearchIconVisible));
            RaisePropertyChanged();
        }
    }

    public IReadOnlyList<StoresItemViewModel> SearchProductResults
    {
        get => _searchProductResults;
        private set
        {
            // A List compares by reference, so every new result list raises a change even with the
            // same stores.
            if (Equals(_searchProductResults, value))
            {
                return;
            }

            _searchProductResults = value;
            RaisePropertyChanged();
        }
    }

    public bool IsSearchIconVisible => string.IsNullOrEmpty(SearchQuery);

    public int MaxQueryLength => MaxSearchQueryLength;

    public string SearchPlaceholder => "Найти магазин";

    public string EmptySearchTitle => "Ничего не найдено.";

    public string EmptySearchSubtitle => "Попробуйте изменить\nусловия поиска.";

    public IObservable<StoreDetailsViewModel.Parameter> NavigateNextCommand => _navigateNext.Debounce();

    public void NavigateToDetails(StoresItemViewModel itemViewModel)
    {
        _logService.LogInfo(
            "OrderViewModel",
            "Запрошен переход на экран заказа", LogType.UserAction,
            SystemType.MobileApp);
        // Only the store id goes to the details screen.
        _navigateNext.OnNext(new StoreDetailsViewModel.Parameter(itemViewModel.Id));
    }

    public override async Task Start()
    {
        await base.Start();
        _currentGeoPosition = await _locationService.GetGeoPosition();
    }

    private async Task SearchAsync(string query)
    {
        SearchState = SearchVisualState.InProgress;
        // The position is passed when Start got one; otherwise null takes its place.
        var result = _currentGeoPosition != null
            ? await _storeRepository.FromCacheOrApiAsync(query, null, _currentGeoPosition)
            : await _storeRepository.FromCacheOrApiAsync(query, null, null);

        // A failure and an empty result both show NotFound and leave the previous
        // SearchProductResults in place.
        if (result.IsFailure)
        {
            SearchState = SearchVisualState.NotFound;
            return;
        }

        if (!result.Value.Any())
        {
            SearchState = SearchVisualState.NotFound;
            return;
        }

        // ToList builds each item once, and each item fixes its distance label at construction.
        SearchProductResults = result.Value.Select(c => new StoresItemViewModel(c)).ToList();
        SearchState = SearchVisualState.Content;
    }

    private Task ClearSearchAsync()
    {
        SearchProductResults = new List<StoresItemViewModel>();
        return Task.CompletedTask;
    }

    public enum SearchVisualState
    {
        Content,
        InProgress,
        NotFound
    }
}
