/*
 * Finds an extra promotion for a screen or opens it at once; the lookup returns null when there is
 * none.
 */
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base;

namespace Lanmerio.Common.Promotions.ExtraPromotions;
#nullable enable
public interface IExtraPromotionService
{
    void OpenPromotionDirectly(ScreenViewModel vm);

    ExtraPromotion? GetPromotionsFor(ScreenViewModel vm);
}
