/*
 * Turns the short operation codes in a purchase entry's type field into
 * LoyaltyPurchaseOperationTypeDto values, using a fixed table built once for each converter
 * instance.
 */
using System;
using System.Collections.Generic;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Newtonsoft.Json;

namespace Lanmerio.Common.LoyaltyProgram.Dtos
{
    public sealed class LoyaltyPurchaseOperationTypeConverter : JsonConverter
    {
        private readonly Dictionary<string, LoyaltyPurchaseOperationTypeDto> _values;

        public LoyaltyPurchaseOperationTypeConverter()
        {
            // The lookup uses the default case-sensitive comparer, and both "PC" and "RV" yield
            // PurchaseReturn.
            _values = new Dictionary<string, LoyaltyPurchaseOperationTypeDto>
            {
                { "PF", LoyaltyPurchaseOperationTypeDto.PointsIncome },
                { "ER", LoyaltyPurchaseOperationTypeDto.Purchase },
                { "PC", LoyaltyPurchaseOperationTypeDto.PurchaseReturn },
                { "PE", LoyaltyPurchaseOperationTypeDto.PointsExpiration },
                { "RV", LoyaltyPurchaseOperationTypeDto.PurchaseReturn }
            };
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
        }

        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue,
            JsonSerializer serializer)
        {
            // Undefined is the fallback for a null token, an empty string or a code not in the
            // table, such as "pf" or "XX"; "ER" returns Purchase. A numeric token becomes text
            // first, so 5 is looked up as "5" and also gives Undefined.
            var result = LoyaltyPurchaseOperationTypeDto.Undefined;

            var operationValue = reader.Value?.ToString();

            if (!string.IsNullOrEmpty(operationValue) && _values.ContainsKey(operationValue))
            {
                result = _values[operationValue];
            }

            return result;
        }

        public override bool CanConvert(Type typeToConvert)
        {
            return true;
        }
    }
}
