/*
 * Supplies sales and news items and handles a click on one.
 */
namespace Lanmerio.Common.Profile.SalesAndNews;

using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base;

public interface ISalesAndNewsSource
{
    ObservableRangeCollection<SalesAndNewsItemViewModel> SalesAndNewsList { get; }

    void OnSalesOrNewsClicked(SalesAndNewsItemViewModel salesAndNewsItemViewModel);
}
