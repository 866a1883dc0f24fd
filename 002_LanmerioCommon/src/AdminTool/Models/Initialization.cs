using System.Collections.Generic;
using Lanmerio.Common.AdminTool.DTO;

namespace Lanmerio.Common.AdminTool.Models
{
    /// <summary>
    /// What the admin tool gives at app start: the device key, the settings and the extra
    /// promotions.
    /// </summary>
    public class Initialization
    {
        public Initialization(UdidDto udid, AppConfig appConfig, List<ExtraPromotion> extraPromotions)
        {
            Udid = udid;
            AppConfig = appConfig;
            ExtraPromotions = extraPromotions;
        }

        public UdidDto Udid { get; }

        public AppConfig AppConfig { get; }

        public List<ExtraPromotion> ExtraPromotions { get; }
    }
}
