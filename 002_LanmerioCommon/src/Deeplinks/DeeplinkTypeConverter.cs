/*
 * Reads a JSON value as a DeeplinkType by taking its string form, removing every asterisk and
 * looking the result up in a fixed table of names, with DeeplinkType.None for null, empty or
 * unknown values.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Lanmerio.Common.Deeplinks;


public sealed class DeeplinkTypeConverter : JsonConverter
{
	private readonly Dictionary<string, DeeplinkType> _values;

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		var result = DeeplinkType.None;
		// Asterisks are removed anywhere in the text, so "*cart*" becomes "cart" and maps to Cart,
		// while a null reader value stays null and yields None.
		var res = reader.Value?.ToString()?.Replace("*", "");
		// The lookup uses the default case-sensitive string comparer, so "Cart" is not found and
		// gives None.
		if (!string.IsNullOrEmpty(res) && _values.ContainsKey(res))
		{
			result = _values[res];
		}

		return result;
	}

	public override bool CanConvert(Type objectType) => true;

	public DeeplinkTypeConverter()
	{
		_values = new Dictionary<string, DeeplinkType>
		{
			{ "category", DeeplinkType.Category },
			{ "product", DeeplinkType.Product },
			{ "authorization", DeeplinkType.Authorization },
			{ "cart", DeeplinkType.Cart },
			{ "cashback", DeeplinkType.Cashback },
			{ "catalog", DeeplinkType.Catalog },
			{ "info-exchange-refund", DeeplinkType.InfoExchangeRefund },
			{ "info-payment-delivery", DeeplinkType.InfoPaymentDelivery },
			{ "info-faq", DeeplinkType.InfoFAQ },
			{ "profile", DeeplinkType.Profile },
			{ "selfscan", DeeplinkType.Selfscan },
			{ "user-subscription", DeeplinkType.UserSubscriptions },
			{ "streams", DeeplinkType.Streams },
			{ "gift-cards", DeeplinkType.GiftCards }
		};
	}
}
