/*
 * Screen model for the wait-list filter. It holds fixed Russian labels and reads OnlyActive live
 * from the shared WaitListProducts rather than keeping its own copy. OnNavigateFrom reports
 * navigation away as impossible.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Navigation;

namespace Lanmerio.Common.Profile.WaitList;

public class WaitListFilterViewModel : ScreenViewModel
{
    private readonly WaitListProducts _waitListProducts;
    
    public string Title => "Фильтр";
    
    public string Message => "Наличие товара в магазине";
    
    public string SwitchText => "Снова в наличии";
    
    public string ApplyButtonText => "Применить";

    public bool OnlyActive => _waitListProducts.OnlyActive;

    public override NavigationPossibilityType OnNavigateFrom()
    {
        return NavigationPossibilityType.Impossible;
    }

    public WaitListFilterViewModel(WaitListProducts waitListProducts)
    {
        _waitListProducts = waitListProducts;
    }
}
