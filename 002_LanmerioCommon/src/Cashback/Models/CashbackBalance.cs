/*
 * Balance model for the app side; Amount is a string that consumers parse themselves.
 */
namespace Lanmerio.Common.Cashback.Models;

public class CashbackBalance
{
    public string TxnRspCode { get; set; }
    public string Currency { get; set; }
    public string Amount { get; set; }
    public string PanDisplay { get; set; }
    public string Code { get; set; }
}
