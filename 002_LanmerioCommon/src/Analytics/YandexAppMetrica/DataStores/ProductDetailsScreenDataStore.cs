/*
 * Keeps a short history of the products shown so the current and previous product titles can be
 * read back. Both getters return empty strings until AddToListCurrentProduct has stored one or two
 * products.
 */
#region

using Lanmerio.Common.Ecom.ProducModels;

#endregion

namespace Lanmerio.Common.Analytics.YandexAppMetrica.DataStores;

public class ProductDetailsScreenDataStore
{
    #region Public

    public string GetCurrentProductTitle() => _screenViewModelProductList.LastOrDefault()?.Title ?? string.Empty;
    /// <summary>
    /// Needs at least two entries and reads the second to last. With history A,B,C it returns B's
    /// title, and a null title also becomes empty.
    /// </summary>
    public string GetPreviousProductTitle() =>
        (_screenViewModelProductList.Count >= 2
            ? _screenViewModelProductList[^2].Title
            : null) ?? string.Empty;

    public void AddToListCurrentProduct(Product product)
    {
        if (product == null)
            return;

        // A product equal by == to the last entry is skipped, so only back-to-back repeats
        // collapse. A,B,A is still stored as three entries.
        if (_screenViewModelProductList.LastOrDefault() == product)
            return;

        _screenViewModelProductList.Add(product);
        
        // Caps the history at three by dropping the oldest, so after A,B,C,D the list holds B,C,D.
        if (_screenViewModelProductList.Count > 3)
            _screenViewModelProductList.RemoveAt(0);
    }
    #endregion
 
    #region Private fields
 
    private readonly List<Product> _screenViewModelProductList = [];
    #endregion
}
