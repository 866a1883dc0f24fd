/*
 * Holds the GimaIds already warned about their cashback limit. CashbackLimitNotifier keeps it in
 * the cache under one key.
 */
using System.Collections.Generic;

namespace Lanmerio.Common.Ecom.Cart
{
    public class CashbackLimitNotifiedModel
    {
        public CashbackLimitNotifiedModel(List<string> limitNotifiedGimaIds)
        {
            LimitNotifiedGimaIds = limitNotifiedGimaIds;
        }

        public List<string> LimitNotifiedGimaIds { get; set; }
    }
}
