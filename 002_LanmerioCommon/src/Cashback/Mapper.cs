/*
 * Copies the balance response into a CashbackBalance. AvlBalAmount becomes Amount and
 * AvlBalCurrency becomes Currency; the other fields keep their names.
 */
using Lanmerio.Common.Cashback.DTO;
using Lanmerio.Common.Cashback.Models;

namespace Lanmerio.Common.Cashback;

public static class Mapper
{
    public static CashbackBalance Map(CashbackBalanceDto dto)
    {
        return new CashbackBalance()
        {
            Amount = dto.AvlBalAmount,
            Code = dto.Code,
            Currency = dto.AvlBalCurrency,
            PanDisplay = dto.PanDisplay,
            TxnRspCode = dto.TxnRspCode,
        };
    }
}
