/*
 * Carries a loyalty card's number, CVC and QR code, its balances of points, e-points and stamps,
 * its status, and the time of the last balance update.
 */
using System;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Newtonsoft.Json;

namespace Lanmerio.Common.LoyaltyProgram.Models
{
    public class LoyaltyCardEntity
    {
        public string CardNumber { get; set; }

        public string Cvc { get; set; }

        public string QrCode { get; set; }
        
        public decimal PointsAmount { get; set; }
        
        public decimal EPointsAmount { get; set; }
        
        public decimal StampsAmount { get; set; }
        
        // https://stackoverflow.com/questions/2705214/using-json-net-converters-to-deserialize-properties
        [JsonProperty]
        private DateTime? _lastBalanceUpdateTimeUTC;
        
        /// <summary>
        /// Local time.
        /// </summary>
        [JsonIgnore]
        public DateTime? LastBalanceUpdateTime 
        {
            get 
            {
                return _lastBalanceUpdateTimeUTC?.ToLocalTime(); 
            }
            set
            {
                // Json.NET serializes the private UTC field because of its JsonProperty attribute,
                // and this local-time view is ignored. Setting a value converts it to UTC, with an
                // Unspecified kind treated as local. Reading converts it back to local time, and
                // null passes through both ways.
                _lastBalanceUpdateTimeUTC = value?.ToUniversalTime();
            }
        }

        public LoyaltyCardStatus CardStatus { get; set; }
    }
}
