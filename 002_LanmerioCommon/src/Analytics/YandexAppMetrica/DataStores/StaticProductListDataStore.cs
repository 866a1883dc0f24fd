/*
 * Holds a single title that starts empty and is replaced by whatever SetTitle receives, including
 * null.
 */
namespace Lanmerio.Common.Analytics.YandexAppMetrica.DataStores;

public class StaticProductListDataStore
{
    #region Private fields
    
    private string _title = string.Empty;

    #endregion

    #region Public

    public string GetTitle() => _title;

    #endregion

    #region Public
    
    public void SetTitle(string title) => _title = title;

    #endregion
}
