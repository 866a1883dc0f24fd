/*
 * Remembers one RecommendationsViewModel per screen view model. On refresh it reloads the one
 * saved for the screen that ScreenDataStore reports as current, unless that screen is the cart.
 * Saving for a screen that already has an entry replaces it. Entries are never removed here.
 */
using Lanmerio.Common.Analytics.YandexAppMetrica.DataStores;
using Lanmerio.Common.Base;
using Lanmerio.Common.Recommendations.ViewModels;

namespace Lanmerio.Common.Recommendations
{
    public class RecommendationsManager : IRecommendationsManager
    {
        private readonly ScreenDataStore _screenDataStore;
        private readonly Dictionary<ScreenViewModel, RecommendationsViewModel> _savedRecommendations = new();

        public RecommendationsManager(ScreenDataStore screenDataStore)
        {
            _screenDataStore = screenDataStore;
        }

        public void RefreshRecommendations()
        {
            var currentScreen = _screenDataStore.GetCurrentScreenViewModelType();
            // Keys are compared with ==; when no pair matches, FirstOrDefault yields a default
            // pair whose Value is null, and the null-conditional call below then does nothing.
            var currentScreenSaved = _savedRecommendations.FirstOrDefault(x => x.Key == currentScreen).Value;

            // если пользователь на экране корзины то экран обновлён не будет
            if (currentScreen?.GetType() != typeof(Ecom.Cart.ViewModels.CartScreenViewModel))
            {
                currentScreenSaved?.ReloadFromBackground();
            }
        }

        public void SaveCurrentRecommendations(RecommendationsViewModel recommendationsViewModel, ScreenViewModel screenViewModel)
        {
            // Writes only when the stored instance differs; either way the entry ends up pointing
            // at the given view model.
            if (_savedRecommendations.Keys.Contains(screenViewModel))
            {
                if (_savedRecommendations[screenViewModel] != recommendationsViewModel)
                {
                    _savedRecommendations[screenViewModel] = recommendationsViewModel;
                }
            }
            else
            {
                _savedRecommendations.Add(screenViewModel, recommendationsViewModel);
            }
        }
    }
}
