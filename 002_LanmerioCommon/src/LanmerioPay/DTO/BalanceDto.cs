/*
 * JSON shape of a balance response, with every field, including the amount and currency, kept as a
 * string exactly as received.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.LanmerioPay.DTO
{
    public class BalanceDto
    {
        [JsonProperty("txnRspCode")]
        public string TxnRspCode { get; set; }

        [JsonProperty("avlBalCurrency")]
        public string AvlBalCurrency { get; set; }

        [JsonProperty("avlBalAmount")]
        public string AvlBalAmount { get; set; }

        [JsonProperty("panDisplay")]
        public string PanDisplay { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }
    }
}
