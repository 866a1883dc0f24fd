/*
 * Describes an amount of points due to expire: the amount, its point type as an
 * ExpirationPointType value, and the date it lapses.
 */
using System;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Newtonsoft.Json;

namespace Lanmerio.Common.LoyaltyProgram.Dtos
{
    public class LoyaltyExpirationPointsResponseDto
    {
        [JsonProperty("points")]
        public decimal Points { get; set; }

        [JsonProperty("pointType")]
        public ExpirationPointType PointType { get; set; }

        [JsonProperty("expirationDate")]
        public DateTime ExpirationDate { get; set; }
    }
}
