/*
 * Keeps an in-memory list of the signed-in user's favourite products in sync with a remote
 * favourites service and raises UpdateAllHeartsStates whenever that list changes. Every change to
 * the list runs as a lambda on _favoritesTaskQueue: the initial load, reloads after login,
 * clearing after logout, and the add, remove and reload requests. Add and Remove change the list
 * first and call the service afterwards, undoing the local change if the token or the call fails.
 * Reads come straight from the list, and membership is matched by GimaId rather than by object
 * identity.
 */
using AsyncAwaitBestPractices;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Authorization.Managers;

namespace Lanmerio.Common.Profile
{
    public class Favorites
    {
        private readonly FavoritesService _favoritesService;
        private readonly IUserContext _userContext;
        private readonly ILoginManager _loginManager;
        private readonly ITokenService _tokenService;
        private readonly IInfoMessageService _infoMessageService;
        private readonly TaskQueue _favoritesTaskQueue = new();

        /// <summary>
        /// Shared by every queued operation and handed out by reference from both getters, so
        /// callers see later changes to it.
        /// </summary>
        private readonly List<Product> _productsInFavorites = [];
        private readonly List<FavoritesDtos.SortDto> _lastRequestedSorts = [];

        /// <summary>
        /// Raised after each change to _productsInFavorites, including rollbacks, and on the early
        /// exits of a load.
        /// </summary>
        public event Action? UpdateAllHeartsStates;

        public Favorites(FavoritesService favoritesService, IUserContext userContext, ILoginManager loginManager,
            ITokenService tokenService, IInfoMessageService infoMessageService)
        {
            _favoritesService = favoritesService;
            _userContext = userContext;
            _loginManager = loginManager;
            _tokenService = tokenService;
            _infoMessageService = infoMessageService;

            // Инициализация данных через очередь задач
            _favoritesTaskQueue
                .Enqueue(() => LoadFavorites())
                .SafeFireAndForget();

            // Подписка на события авторизации через очередь
            _userContext.AfterLoggedIn += () => _favoritesTaskQueue.Enqueue(() => LoadFavorites());
            _userContext.AfterLoggedOut += () => _favoritesTaskQueue.Enqueue(() =>
            {
                _productsInFavorites.Clear();
                UpdateAllHeartsStates?.Invoke();
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Does nothing for an anonymous user. Otherwise it empties the list before any check, so a
        /// load that stops on a missing account id or a failed token leaves it empty. If no sorts
        /// come back, or the product request fails, the list also stays empty and the event is not
        /// raised.
        /// </summary>
        private async Task LoadFavorites(string selectedSortName = "")
        {
            if (_userContext.Authorized)
            {
                _productsInFavorites.Clear();

                // Получаем идентификатор клиента из профиля
                var clientLogin = _userContext.Profile?.ClientAccountId;
                if (clientLogin == null)
                {
                    UpdateAllHeartsStates?.Invoke();
                    return;
                }

                var token = await _tokenService.SavedToken80();

                if (token.IsFailure)
                {
                    UpdateAllHeartsStates?.Invoke();
                    return;
                }
                var tokenValue = token.Value.Token;

                // Получаем сорты через общий метод
                var sorts = await GetSortsDto();

                if (sorts.Count > 0)
                {
                    string fieldForRequest;
                    string directionForRequest;

                    // With no name, the first sort wins. For sorts [{Name "A", Field "f1"}, {Name
                    // "B", Field "f2"}], "" requests "f1" and "B" requests "f2". An unknown name
                    // such as "C" requests an empty field and direction.
                    if (string.IsNullOrWhiteSpace(selectedSortName))
                    {
                        var dto = sorts.FirstOrDefault();
                        if (dto == null)
                        {
                            UpdateAllHeartsStates?.Invoke();
                            return;
                        }
                        fieldForRequest = dto.Field ?? string.Empty;
                        directionForRequest = dto.Direction ?? string.Empty;
                    }
                    else
                    {
                        var dto = sorts.FirstOrDefault(x => x.Name == selectedSortName);
                        fieldForRequest = dto?.Field ?? string.Empty;
                        directionForRequest = dto?.Direction ?? string.Empty;
                    }

                    var productsFromApi = await _favoritesService.Favorites(tokenValue, clientLogin,
                        fieldForRequest, directionForRequest);
                    if (productsFromApi.IsSuccess)
                    {
                        _productsInFavorites.AddRange(productsFromApi.Value);
                        UpdateAllHeartsStates?.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Fetches its own token. On any failure it returns a new empty list, which LoadFavorites
        /// treats as "no sorts". On success it also replaces the cached _lastRequestedSorts.
        /// </summary>
        private async Task<List<FavoritesDtos.SortDto>> GetSortsDto()
        {
            var token = await _tokenService.SavedToken80();
            if (token.IsFailure)
                return new List<FavoritesDtos.SortDto>();
            var tokenValue = token.Value.Token;

            var result = await _favoritesService.FavoriteFields(tokenValue);
            if (result.IsSuccess)
            {
                var sorts = result.Value.Sorts ?? new List<FavoritesDtos.SortDto>();
                _lastRequestedSorts.Clear();
                _lastRequestedSorts.AddRange(sorts);
                return sorts;
            }
            return new List<FavoritesDtos.SortDto>();
        }

        /// <summary>
        /// Runs outside the queue, and a null sort name becomes an empty string, so the result has
        /// one entry per sort.
        /// </summary>
        public async Task<List<string>> GetSortNames()
        {
            var sorts = await GetSortsDto();
            return sorts.Select(x => x.Name ?? string.Empty).ToList();
        }

        /// <summary>
        /// Awaits its own queued reload, so any work queued before it has already run by the time
        /// the list is returned.
        /// </summary>
        public async Task<List<Product>> GetFavoritesFromApi(string selectedSortName = "")
        {
            await _favoritesTaskQueue.Enqueue(() => LoadFavorites(selectedSortName));
            return _productsInFavorites;
        }

        public List<Product> GetFavoritesFromMemory() => _productsInFavorites;

        /// <summary>
        /// Compares only GimaId, so two different Product instances with the same id count as the
        /// same favourite.
        /// </summary>
        public bool IsProductInFavorites(Product product) => _productsInFavorites.Any(x => x.GimaId == product.GimaId);

        /// <summary>
        /// Returns at once, and the work happens later on the queue. An anonymous user gets a login
        /// prompt, started without being awaited, and nothing is added.
        /// </summary>
        public void Add(Product product)
        {
            _favoritesTaskQueue
                .Enqueue(async () =>
                {
                    if (!_userContext.Authorized)
                    {
                        _loginManager.LoginAsync(false, true).SafeFireAndForget();
                        return;
                    }
                    // Prevents duplicates, and with them a second service call for a product
                    // already shown as a favourite.
                    if (_productsInFavorites.Any(x => x.GimaId == product.GimaId)) return;

                    // The heart updates before the server answers. The two failure branches below
                    // remove the first entry with this GimaId again and show an error snackbar.
                    _productsInFavorites.Add(product);
                    UpdateAllHeartsStates?.Invoke();

                    var token = await _tokenService.SavedToken80();
                    if (token.IsFailure)
                    {
                        _productsInFavorites.Remove(_productsInFavorites.FirstOrDefault(x => x.GimaId == product.GimaId));
                        UpdateAllHeartsStates?.Invoke();
                        ShowErrorAddingToFavorites();
                        return;
                    }
                    var tokenValue = token.Value.Token;

                    // A null GimaId is sent as an empty string.
                    var result = await _favoritesService.Add(tokenValue, product.GimaId ?? string.Empty);
                    if (result.IsFailure)
                    {
                        _productsInFavorites.Remove(_productsInFavorites.FirstOrDefault(x => x.GimaId == product.GimaId));
                        UpdateAllHeartsStates?.Invoke();
                        ShowErrorAddingToFavorites();
                    }
                })
                .SafeFireAndForget();
        }

        /// <summary>
        /// Unlike Add, this has no authorization check. It removes the first entry with a matching
        /// GimaId, and if none exists the Remove call changes nothing.
        /// </summary>
        public void Remove(Product product)
        {
            _favoritesTaskQueue
                .Enqueue(async () =>
                {
                    _productsInFavorites.Remove(
                        _productsInFavorites.FirstOrDefault(x => x.GimaId == product.GimaId));
                    UpdateAllHeartsStates?.Invoke();

                    var token = await _tokenService.SavedToken80();
                    if (token.IsFailure)
                    {
                        // The rollback appends the passed instance, so the product moves to the
                        // end of the list. This happens even if it was not in the list before.
                        _productsInFavorites.Add(product);
                        UpdateAllHeartsStates?.Invoke();
                        ShowErrorDeletingFromFavorites();
                        return;
                    }
                    var tokenValue = token.Value.Token;

                    var result = await _favoritesService.Delete(tokenValue, product.GimaId ?? string.Empty);
                    if (result.IsFailure)
                    {
                        _productsInFavorites.Add(product);
                        UpdateAllHeartsStates?.Invoke();
                        ShowErrorDeletingFromFavorites();
                    }
                })
                .SafeFireAndForget();
        }

        private void ShowErrorAddingToFavorites()
        {
            _infoMessageService.ShowSnackbar("Ошибка добавления товара в избранное", SnackbarImage.Error);
        }

        private void ShowErrorDeletingFromFavorites()
        {
            _infoMessageService.ShowSnackbar("Ошибка удаления товара из избранного", SnackbarImage.Error);
        }
    }
}
