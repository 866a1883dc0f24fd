/*
 * Holds the store chosen for price checking, and persists it in a dedicated preferences container
 * so the choice is kept after the app restarts. Other state here lives only in memory.
 */
using Lanmerio.Common.Ecom.Address.Models;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.Ecom.PriceChecker
{
    public class PriceCheckerContext
    {
        private const string PRICE_CHECKER_CONTEXT_PREFERENCES = "PriceCheckerContextPreferences";

        /// <summary>
        /// Read from preferences once, when the instance is constructed. Later reads use this
        /// field.
        /// </summary>
        private Store? _priceCheckerStore = PreferencesEx.Get<Store?>(nameof(PriceCheckerStore), PRICE_CHECKER_CONTEXT_PREFERENCES);

        public Store? PriceCheckerStore
        {
            get => _priceCheckerStore;
            set 
            {
                _priceCheckerStore = value;
                // Every assignment, null included, is written straight back to preferences.
                PreferencesEx.Set(nameof(PriceCheckerStore), value, PRICE_CHECKER_CONTEXT_PREFERENCES);
            }
        }

        public bool BackFromAddressWithNoStore { get; set; }

        public bool HasActiveStore => PriceCheckerStore != null;

        /// <summary>
        /// Shows the saved store's name, or a prompt to choose a store when none is saved.
        /// </summary>
        public string Address => _priceCheckerStore?.Name ?? "Выберите магазин";
    }
}
