using System.Threading.Tasks;
using Lanmerio.Common.Ecom.Search.Infrastructure;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Common.Base
{
    /// <summary>
    /// The tab bar of a guest: any tab but the catalogue leads to sign-in, and the catalogue
    /// search starts over.
    /// </summary>
    public class BottomNavigationNotAuthViewModel : ScreenViewModel
    {
        private readonly SearchProductsManager _searchProductsManager;

        public BottomNavigationNotAuthViewModel(SearchProductsManager searchProductsManager)
        {
            _searchProductsManager = searchProductsManager;
        }

        public Task DoResetSearchStateAsync() =>
            MainThread.InvokeOnMainThreadAsync(_searchProductsManager.ResetSearchState);
    }
}
