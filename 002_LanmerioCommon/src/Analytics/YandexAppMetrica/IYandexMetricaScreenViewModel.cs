/*
 * Screen names for analytics events; SearchQuery is empty unless an implementer supplies its own.
 */
namespace Lanmerio.Common.Analytics.YandexAppMetrica;

    
public interface IYandexMetricaScreenViewModel
{
    string ScreenNameForBaseEvents { get; }
    string ScreenName { get; }
    
    public string SearchQuery
    {
        get => string.Empty;
    }
}
