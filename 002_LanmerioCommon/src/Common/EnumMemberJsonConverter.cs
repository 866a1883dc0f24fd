using Lanmerio.Common.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.Serialization;

namespace Lanmerio.Common.Common
{
	/// <summary>
	/// Converts JSON to/from enum values marked with <see cref="EnumMemberAttribute"/>.
	/// </summary>
	/// <typeparam name="T">Type of enum value to convert.</typeparam>
	public class EnumMemberJsonConverter<T> : JsonConverter where T : Enum
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// Writing goes through JToken.FromObject with a fresh serializer that writes enum values
			// by their member names, so the settings of the calling serializer do not apply.
			var obj = JToken.FromObject(value, JsonSerializer.Create(new JsonSerializerSettings { Converters = { new StringEnumConverter() } }));
			obj.WriteTo(writer);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.Value is string stringToParse && !string.IsNullOrWhiteSpace(stringToParse))
			{
				return stringToParse.ToEnum<T>();
			}
			// An empty or non-string token reads as the enum's default value, the member equal to
			// zero.
			return default(T) ?? throw new InvalidCastException();
		}

		public override bool CanConvert(Type objectType)
		{
			// Also claims string, so this converter can be asked to handle plain string properties
			// too.
			return objectType == typeof(string) || objectType == typeof(T);
		}
	}
}
